namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    /// <summary>
    /// Opaque statistics memory info bytes, sub-sector type 0xB6.
    /// </summary>
    public class StatMemInfoRawSector : BinSector
    {
        public StatMemInfoRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xB6;
        public override ushort Version => 1;
    }

}
