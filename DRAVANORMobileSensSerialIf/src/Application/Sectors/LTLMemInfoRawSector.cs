namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    /// <summary>
    /// Opaque memory info bytes under type 0xA5, placed beside the 0xA4 sector.
    /// </summary>
    public class LTLMemInfoRawSector : BinSector
    {
        public LTLMemInfoRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xA5;
        public override ushort Version => 1;
    }
}
