namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    /// <summary>
    /// Opaque firmware info bytes, sub-sector type 0xB2.
    /// </summary>
    public class FirmwareInfoRawSector : BinSector
    {
        public FirmwareInfoRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xB2;
        public override ushort Version => 1;
    }
}
