/*
 * Top-level value group sector with type code 0x40 that holds the info groups built by
 * DeviceInfoConverter.
 */
using DRAVANOR.Device.Sectors.Group;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// Sector containing <see cref="ValueGroupSector[]"/>.
    /// </summary>
    public class DeviceInfoSector : ValueGroupSector
    {
        public DeviceInfoSector(ValueGroupDescrSector descr, ValueGroupSector[] subs) : base(descr, subs) { }

        public override byte Type => 0x40;
    }
}
