/*
 * Raw binary sector with type code 0xB1 and version 1 that holds the configuration bytes.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    public class ConfigRawSector : BinSector
    {
        public ConfigRawSector(byte[]? data)
            : base(data) { }
        public override byte Type => 0xB1;
        public override ushort Version => 1;
    }
}
