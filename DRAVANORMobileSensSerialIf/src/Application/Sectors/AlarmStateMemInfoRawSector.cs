/*
 * Raw binary sector with type code 0xB7 and version 1, which DeviceDataSectorFactory maps back
 * here.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    public class AlarmStateMemInfoRawSector : BinSector
    {
        public AlarmStateMemInfoRawSector(byte[]? data) : base(data) { }

        public override byte Type => 0xB7;
        public override ushort Version => 1;
    }

}
