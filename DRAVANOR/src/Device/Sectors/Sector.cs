namespace DRAVANOR.Device.Sectors
{
    /// <summary>
    /// One sector of a sector file. Stored as type (u8), version (u16), payload length (u32) and
    /// the payload written by the sector's factory.
    /// </summary>
    public abstract class Sector
    {
        public abstract byte Type { get; }
        public abstract ushort Version { get; }
    }

    /// <summary>
    /// A sector whose payload its factory writes field by field.
    /// </summary>
    public abstract class DataSector : Sector
    {
    }

    /// <summary>
    /// A sector whose payload is a block of bytes kept as they are.
    /// </summary>
    public abstract class BinSector : DataSector
    {
        protected BinSector(byte[]? data)
        {
            Data = data ?? [];
        }

        public byte[] Data { get; }
    }

    /// <summary>
    /// A sector whose payload is a sequence of sub-sectors.
    /// </summary>
    public abstract class GroupSector : Sector
    {
        public virtual IEnumerable<Sector> SubSectors => [];
    }

    /// <summary>
    /// A group sector whose sub-sectors are all of one kind.
    /// </summary>
    public abstract class GroupSector<T> : GroupSector where T : Sector
    {
        protected GroupSector(T[] sectors)
        {
            Sectors = sectors;
        }

        public T[] Sectors { get; }

        public override IEnumerable<Sector> SubSectors => Sectors;
    }

    /// <summary>
    /// The stored head of a sector: type, version and payload length.
    /// </summary>
    public readonly record struct SectorHeader(byte Type, ushort Version, uint Length);
}
