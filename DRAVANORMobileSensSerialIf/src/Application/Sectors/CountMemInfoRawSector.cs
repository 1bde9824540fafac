/*
 * Raw binary sector with type code 0xB5 and version 1, which DeviceDataSectorFactory maps back
 * here.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    public class CountMemInfoRawSector : BinSector
    {
        public CountMemInfoRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xB5;
        public override ushort Version => 1;
    }

}
