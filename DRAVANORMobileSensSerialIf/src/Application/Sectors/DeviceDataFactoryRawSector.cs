namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    /// <summary>
    /// Opaque factory data bytes, sub-sector type 0xB3.
    /// </summary>
    public class DeviceDataFactoryRawSector : BinSector
    {
        public DeviceDataFactoryRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xB3;
        public override ushort Version => 1;
    }
}
