/*
 * Serializes the setup sector: Read and Write handle the fields in the same order, and the
 * optional ones go through ReadOptional and WriteOptional, which put a presence byte before each
 * value. The single factory field ties both methods to the setup sector type.
 */
using System.IO;
using DRAVANOR.Device.Sectors;

namespace DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup
{
    /// <summary>
    /// Reads and writes the setup sector. Payload (little endian, strings as UTF-8 structs): Name,
    /// u8 HasConfiguration, then Description, SerialNumber, VersionMin (4), VersionMax (4), the
    /// image (u32 length + bytes) and the plug-in (u32 length + bytes), each after a u8 that is 1
    /// when it is present and 0 when not.
    /// </summary>
    public static class SetupSectorFactory
    {
        public static readonly DataSectorFactory<SetupSector> Setup = new((byte)SetupSectorTypes.Setup, Read, Write);

        private static SetupSector Read(BinaryReader reader, SectorHeader header)
        {
            string name = reader.ReadUTF8StructAsString();
            // Any nonzero byte reads as true; Write only emits 1 or 0.
            bool hasConfiguration = reader.ReadByte() != 0;
            string? description = reader.ReadOptional(r => r.ReadUTF8StructAsString());
            string? serialNumber = reader.ReadOptional(r => r.ReadUTF8StructAsString());
            // ReadVersion must take exactly the Version.Size bytes that WriteVersion writes, or
            // every later field shifts.
            Version? versionMin = reader.ReadOptional(r => r.ReadVersion());
            Version? versionMax = reader.ReadOptional(r => r.ReadVersion());
            byte[]? image = reader.ReadOptional(r => r.ReadBytes((int)r.ReadUInt32()));
            byte[]? plugin = reader.ReadOptional(r => r.ReadBytes((int)r.ReadUInt32()));
            return new SetupSector(name, hasConfiguration, description, serialNumber, versionMin, versionMax, image, plugin);
        }

        private static void Write(BinaryWriter writer, SetupSector sector)
        {
            writer.WriteAsUTF8Struct(sector.Name);
            writer.Write((byte)(sector.HasConfiguration ? 1 : 0));
            writer.WriteOptional(sector.Description, (w, v) => w.WriteAsUTF8Struct(v));
            writer.WriteOptional(sector.SerialNumber, (w, v) => w.WriteAsUTF8Struct(v));
            writer.WriteOptional(sector.VersionMin, WriteVersion);
            writer.WriteOptional(sector.VersionMax, WriteVersion);
            writer.WriteOptional(sector.ApplicationImageData, WriteBytes);
            writer.WriteOptional(sector.PluginData, WriteBytes);
        }

        private static void WriteVersion(BinaryWriter writer, Version version)
        {
            byte[] data = new byte[Version.Size];
            version.WriteTo(data);
            writer.Write(data);
        }

        /// <summary>
        /// An image of 3 bytes is written as length 03 00 00 00 and then the 3 bytes; with its
        /// presence byte that is 8 bytes, while an absent image is the single byte 0.
        /// </summary>
        private static void WriteBytes(BinaryWriter writer, byte[] data)
        {
            writer.Write((uint)data.Length);
            writer.Write(data);
        }

        /// <summary>
        /// Only a zero flag gives null; the read delegate runs only after a nonzero flag, so it
        /// starts at the value's first byte.
        /// </summary>
        private static T? ReadOptional<T>(this BinaryReader reader, System.Func<BinaryReader, T> read) where T : class
            => reader.ReadByte() != 0 ? read(reader) : null;

        /// <summary>
        /// A null value writes just the 0 flag and never calls the delegate.
        /// </summary>
        private static void WriteOptional<T>(this BinaryWriter writer, T? value, System.Action<BinaryWriter, T> write) where T : class
        {
            writer.Write((byte)(value != null ? 1 : 0));
            if (value != null)
            { write(writer, value); }
        }
    }
}
