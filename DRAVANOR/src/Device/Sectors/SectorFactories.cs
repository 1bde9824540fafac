using System.IO;

namespace DRAVANOR.Device.Sectors
{
    /// <summary>
    /// Reads and writes the payload of the sectors of one type.
    /// </summary>
    public interface ISectorFactory
    {
        byte Type { get; }

        /// <summary>
        /// Builds the sector from its payload; <paramref name="reader"/> holds only the payload.
        /// </summary>
        Sector Read(BinaryReader reader, SectorHeader header);

        /// <summary>
        /// Writes the payload of <paramref name="sector"/>.
        /// </summary>
        void Write(BinaryWriter writer, Sector sector);
    }

    /// <summary>
    /// Factory of a data sector, with the functions that read and write its payload.
    /// </summary>
    public class DataSectorFactory<T> : ISectorFactory where T : DataSector
    {
        private readonly Func<BinaryReader, SectorHeader, T> _read;
        private readonly Action<BinaryWriter, T> _write;

        public DataSectorFactory(byte type, Func<BinaryReader, SectorHeader, T> read, Action<BinaryWriter, T> write)
        {
            Type = type;
            _read = read;
            _write = write;
        }

        public byte Type { get; }

        public Sector Read(BinaryReader reader, SectorHeader header) => _read(reader, header);

        public void Write(BinaryWriter writer, Sector sector) => _write(writer, (T)sector);
    }

    /// <summary>
    /// Factory of a binary sector: the payload is the sector's bytes; <typeparamref name="T"/> is
    /// built with its constructor taking the byte array.
    /// </summary>
    public class BinSectorFactor<T> : DataSectorFactory<T> where T : BinSector
    {
        public BinSectorFactor(byte type)
            : base(type, ReadBin, (writer, sector) => writer.Write(sector.Data))
        {
        }

        private static T ReadBin(BinaryReader reader, SectorHeader header)
        {
            return (T)Activator.CreateInstance(typeof(T), [reader.ReadBytes()])!;
        }
    }

    /// <summary>
    /// Factory of a group sector: the payload is the sub-sectors, each read and written with the
    /// factory that <c>getSubSectorFactory</c> gives for its type.
    /// </summary>
    public class GroupSectorFactory<T> : ISectorFactory where T : GroupSector
    {
        private readonly Func<byte, ISectorFactory> _getSubSectorFactory;
        private readonly Func<SectorHeader, IEnumerable<Sector>, T> _create;

        public GroupSectorFactory(byte type, Func<byte, ISectorFactory> getSubSectorFactory, Func<SectorHeader, IEnumerable<Sector>, T> create)
        {
            Type = type;
            _getSubSectorFactory = getSubSectorFactory;
            _create = create;
        }

        public byte Type { get; }

        public Sector Read(BinaryReader reader, SectorHeader header)
        {
            List<Sector> subs = new();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                subs.Add(SectorIO.ReadSector(reader, _getSubSectorFactory));
            }
            return _create(header, subs);
        }

        public void Write(BinaryWriter writer, Sector sector)
        {
            foreach (Sector sub in ((T)sector).SubSectors)
            {
                SectorIO.WriteSector(writer, _getSubSectorFactory(sub.Type), sub);
            }
        }
    }

    /// <summary>
    /// Reads and writes one sector: type u8, version u16, payload length u32, payload.
    /// </summary>
    internal static class SectorIO
    {
        public static Sector ReadSector(BinaryReader reader, Func<byte, ISectorFactory> getFactory)
        {
            SectorHeader header = new(reader.ReadByte(), reader.ReadUInt16(), reader.ReadUInt32());
            if (header.Length > reader.szData())
            { throw new InvalidDataException($"Sector 0x{header.Type:X2} longer than its container"); }

            ISectorFactory factory = getFactory(header.Type);
            byte[] payload = reader.ReadBytes((int)header.Length);
            using BinaryReader payloadReader = new(new MemoryStream(payload, false));
            return factory.Read(payloadReader, header);
        }

        public static void WriteSector(BinaryWriter writer, ISectorFactory factory, Sector sector)
        {
            if (factory.Type != sector.Type)
            { throw new ArgumentException($"Factory of type 0x{factory.Type:X2} for sector of type 0x{sector.Type:X2}"); }

            using MemoryStream payload = new();
            using (BinaryWriter payloadWriter = new(payload, System.Text.Encoding.UTF8, true))
            {
                factory.Write(payloadWriter, sector);
            }

            writer.Write(sector.Type);
            writer.Write(sector.Version);
            writer.Write((uint)payload.Length);
            writer.Write(payload.GetBuffer(), 0, (int)payload.Length);
        }
    }
}
