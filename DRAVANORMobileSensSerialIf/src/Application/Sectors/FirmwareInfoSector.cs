/*
 * Value-group sector for firmware data. Its only addition is the FirmwareInfo type code that
 * DeviceInfoSectorFactory dispatches on when reading.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class FirmwareInfoSector
        : DRAVANOR.Device.Sectors.Group.ValueGroupSector
    {
        public FirmwareInfoSector(DRAVANOR.Device.Sectors.Group.ValueGroupDescrSector descr, DRAVANOR.Device.Sectors.Group.ValueGroupSector[] subs) : base(descr, subs)
        {
        }

        public override byte Type => (byte)DeviceInfoSectorTypes.FirmwareInfo;
    }
}
