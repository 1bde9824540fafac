namespace DRAVANOR.Device
{
    /// <summary>
    /// The data type of stored values; one byte in a file.
    /// </summary>
    public enum BaseType : byte
    {
        Int16 = 0x02,
        UInt32 = 0x05,
        Float32 = 0x10,
    }

    /// <summary>
    /// The SI unit of stored values; one byte in a file.
    /// </summary>
    public enum BaseUnits : byte
    {
        None = 0x00,
        Seconds = 0x01,
        Metre_Second_Second = 0x02,
    }
}

namespace DRAVANOR
{
    using System.IO;
    using DRAVANOR.Device;

    /// <summary>
    /// Reads and writes <see cref="BaseType"/> and <see cref="BaseUnits"/> as one byte each.
    /// </summary>
    public static class BaseTypeBinaryExtensions
    {
        public static BaseType ReadBaseType(this BinaryReader reader) => (BaseType)reader.ReadByte();

        public static BaseUnits ReadBaseUnit(this BinaryReader reader) => (BaseUnits)reader.ReadByte();

        public static void Write(this BinaryWriter writer, BaseType type) => writer.Write((byte)type);

        public static void Write(this BinaryWriter writer, BaseUnits unit) => writer.Write((byte)unit);
    }
}
