namespace DRAVANOR.Device.Sectors
{
    public enum NonSpecificSectorTypes : byte
    {
        /// <summary>Bytes that belong to no brand's sectors.</summary>
        NoneSpecificData = 0x01,
    }

    /// <summary>
    /// A block of bytes that belongs to no brand's sectors.
    /// </summary>
    public class NoneSpecificDataSector : BinSector
    {
        public NoneSpecificDataSector(byte[]? data) : base(data) { }

        public override byte Type => (byte)NonSpecificSectorTypes.NoneSpecificData;
        public override ushort Version => 1;
    }

    /// <summary>
    /// Factories of the sectors every brand's files may hold.
    /// </summary>
    public static class NonSpecificSectorFactory
    {
        public static readonly DataSectorFactory<NoneSpecificDataSector> NoneSpecificDataSectorFactory
            = new BinSectorFactor<NoneSpecificDataSector>((byte)NonSpecificSectorTypes.NoneSpecificData);
    }
}
