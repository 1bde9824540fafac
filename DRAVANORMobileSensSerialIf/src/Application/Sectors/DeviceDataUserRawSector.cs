/*
 * Raw binary sector with type code 0xB4 and version 1 that holds the user data bytes.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    public class DeviceDataUserRawSector : BinSector
    {
        public DeviceDataUserRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xB4;
        public override ushort Version => 1;
    }
}
