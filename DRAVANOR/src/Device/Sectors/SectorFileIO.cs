/*
 * Builds and parses the sector file container. On writing, the top-level sectors are put through
 * SectorIO into a body, which is compressed, then encrypted, and then framed by the head and an
 * optional CRC. Reading needs two calls in order on one reader: ReadHead stops just after the post
 * options, and ReadBody goes on from there with the body length. Between the two calls,
 * ControlDataReader.Read checks the brand and type and looks up the description. The only state
 * shared between calls is the CRC32 instance, which is created lazily.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using DRAVANOR.Cryptography;

namespace DRAVANOR.Device.Sectors
{
    /// <summary>
    /// The layout of a sector file (little-endian):
    /// <code>
    /// "SECF"                 4 ASCII bytes
    /// format version         u16 (1)
    /// description version    VersionExt, 16 bytes
    /// file type              u8 (SectorFileType)
    /// brand name             u16 length + UTF-8 bytes
    /// post options           u8 crypt, u8 crc, u8 compression (all 0 when the body is stored as is)
    /// body length            u32, length of the stored body
    /// body                   the top-level sectors, compressed and then encrypted as the options say
    /// CRC                    u32 CRC-32 of the stored body, only when crc is CRC32
    /// </code>
    /// A sector is type u8, version u16, payload length u32 and the payload; the payload of a
    /// group sector is its sub-sectors.
    /// </summary>
    internal static class SectorFileIO
    {
        private const string Magic = "SECF";
        private const ushort FormatVersion = 1;
        /// <summary>
        /// One instance, made on first use, serves both Write and ReadBody, so the two sides
        /// compute the checksum with the same parameter.
        /// </summary>
        private static readonly Lazy<CRC32> crc32 = new(() => new CRC32(0xEDB88320));

        internal sealed record FileHead(VersionExt Version, SectorFileType Type, string BrandName, SectorOptions Options);

        public static void Write(Stream stream, SectorCollection collection, IProgressAction? action)
        {
            SectorOptions options = collection.Post ?? new SectorOptions();
            byte[] body = WriteBody(collection, action);
            // The body is compressed first and then encrypted; ReadBody decrypts and then
            // decompresses, so changing either order breaks the round trip.
            byte[] stored = Encrypt(Compress(body, options.Compression), options.Crypt);

            using BinaryWriter writer = new(stream, Encoding.UTF8, true);
            writer.Write(Encoding.ASCII.GetBytes(Magic));
            writer.Write(FormatVersion);
            writer.Write(collection.Description.Version);
            writer.Write((byte)collection.Description.Type);
            writer.WriteLenString(collection.Description.Brand.Name, LenStringConverter.LenUInt16, Encoding.UTF8);
            writer.Write((byte)options.Crypt);
            writer.Write((byte)options.CRC);
            writer.Write((byte)options.Compression);
            // The length is that of the stored bytes after compression and encryption, not of the
            // raw body; ReadBody reads exactly this many bytes.
            writer.Write((uint)stored.Length);
            writer.Write(stored);
            // The checksum covers the stored bytes and follows them, so ReadBody can check it
            // before anything is decrypted.
            if (options.CRC == CrcTypes.CRC32)
            { writer.Write(crc32.Value.CalculateCRC(stored)); }
            else if (options.CRC != CrcTypes.None)
            { throw new NotSupportedException($"CRC type {options.CRC}"); }
        }

        /// <summary>
        /// Leaves the reader just before the body length, which is where ReadBody expects it. A
        /// wrong magic or format throws InvalidDataException, and ControlDataReader.Read turns that
        /// into null.
        /// </summary>
        public static FileHead ReadHead(BinaryReader reader)
        {
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != Magic)
            { throw new InvalidDataException("Not a sector file"); }
            ushort format = reader.ReadUInt16();
            if (format != FormatVersion)
            { throw new InvalidDataException($"Unknown sector file format {format}"); }

            VersionExt version = new(reader.ReadBytes(VersionExt.Size));
            // The byte is cast without a check; the caller compares the result with the type it
            // expects.
            SectorFileType type = (SectorFileType)reader.ReadByte();
            string brand = reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8);
            // None of the options are checked here: unknown values are rejected later by the CRC
            // switch and by Decrypt and Decompress.
            SectorOptions options = new((CryptTypes)reader.ReadByte(), (CrcTypes)reader.ReadByte(), (CompressionTypes)reader.ReadByte());
            return new FileHead(version, type, brand, options);
        }

        /// <summary>
        /// Reads the body after <see cref="ReadHead"/>: checks the CRC, undoes encryption and
        /// compression and reads the sectors with the factories of <paramref name="factory"/>.
        /// </summary>
        public static SectorCollection ReadBody(BinaryReader reader, FileHead head, SectorFileFactory factory,
            SectorFileDescription description, ICountAction? action)
        {
            uint length = reader.ReadUInt32();
            // ReadBytes returns fewer bytes at the end of the stream, so comparing the count with
            // the length is what detects a truncated file.
            byte[] stored = reader.ReadBytes((int)length);
            if (stored.Length != length)
            { throw new InvalidDataException("Sector file truncated"); }

            switch (head.Options.CRC)
            {
                case CrcTypes.None:
                    break;
                case CrcTypes.CRC32:
                    if (reader.ReadUInt32() != crc32.Value.CalculateCRC(stored))
                    { throw new InvalidDataException("Sector file CRC mismatch"); }
                    break;
                default:
                    throw new InvalidDataException($"Unknown CRC type {head.Options.CRC}");
            }

            byte[] body = Decompress(Decrypt(stored, head.Options.Crypt), head.Options.Compression);

            // Post stays null when all three options are None, as for a collection meant to be
            // stored as is; otherwise the head's options are kept with the collection.
            SectorCollection collection = new(factory, description, head.Options.Crypt == CryptTypes.None
                && head.Options.CRC == CrcTypes.None && head.Options.Compression == CompressionTypes.None ? null : head.Options);
            using BinaryReader bodyReader = new(new MemoryStream(body, false));
            while (bodyReader.BaseStream.Position < bodyReader.BaseStream.Length)
            {
                // Each top-level sector is looked up by its type byte; an unregistered type throws
                // MissingFactoryException, which ControlDataReader.Read passes on after setting
                // the error.
                collection.Add(SectorIO.ReadSector(bodyReader, factory.GetSectorFactory));
                // Progress counts top-level sectors only; sub-sectors inside groups are not
                // reported.
                action?.Report(1);
            }
            return collection;
        }

        private static byte[] WriteBody(SectorCollection collection, IProgressAction? action)
        {
            // Total is set to the number of top-level sectors, so the single Report per sector
            // below ends exactly at Total.
            if (action != null)
            { action.Total = (uint)collection.Count; }

            using MemoryStream ms = new();
            using (BinaryWriter writer = new(ms, Encoding.UTF8, true))
            {
                foreach (Sector sector in collection)
                {
                    // For a type with no registered factory, GetSectorFactory throws
                    // MissingFactoryException; ControlDataWriter.Write catches it and returns
                    // false.
                    SectorIO.WriteSector(writer, collection.Factory.GetSectorFactory(sector.Type), sector);
                    action?.Report(1);
                }
            }
            return ms.ToArray();
        }

        private static byte[] Compress(byte[] data, CompressionTypes compression)
        {
            switch (compression)
            {
                case CompressionTypes.None:
                    return data;
                case CompressionTypes.Deflate:
                    using (MemoryStream ms = new())
                    {
                        // The deflate stream must be disposed before ToArray so that its final
                        // block gets flushed; leaveOpen keeps ms usable after that.
                        using (DeflateStream deflate = new(ms, CompressionLevel.Optimal, true))
                        { deflate.Write(data); }
                        return ms.ToArray();
                    }
                default:
                    throw new NotSupportedException($"Compression type {compression}");
            }
        }

        private static byte[] Decompress(byte[] data, CompressionTypes compression)
        {
            switch (compression)
            {
                case CompressionTypes.None:
                    return data;
                case CompressionTypes.Deflate:
                    using (DeflateStream deflate = new(new MemoryStream(data, false), CompressionMode.Decompress))
                    using (MemoryStream ms = new())
                    {
                        deflate.CopyTo(ms);
                        return ms.ToArray();
                    }
                default:
                    throw new InvalidDataException($"Unknown compression type {compression}");
            }
        }

        /// <summary>
        /// Only None is handled: any other crypt type throws NotSupportedException when writing and
        /// InvalidDataException when reading.
        /// </summary>
        private static byte[] Encrypt(byte[] data, CryptTypes crypt) => crypt switch
        {
            CryptTypes.None => data,
            _ => throw new NotSupportedException($"Crypt type {crypt}"),
        };

        private static byte[] Decrypt(byte[] data, CryptTypes crypt) => crypt switch
        {
            CryptTypes.None => data,
            _ => throw new InvalidDataException($"Unknown crypt type {crypt}"),
        };
    }
}
