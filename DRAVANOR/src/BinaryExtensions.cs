using System.Text;

namespace DRAVANOR;

/// <summary>
/// Reads what is left of streams and readers.
/// </summary>
public static class StreamExtensions
{
    /// <summary>
    /// Bytes left from the position to the end.
    /// </summary>
    public static long szData(this Stream stream) => stream.Length - stream.Position;

    /// <summary>
    /// Bytes left from the position to the end of the base stream.
    /// </summary>
    public static long szData(this BinaryReader reader) => reader.BaseStream.szData();

    /// <summary>
    /// Reads everything from the position to the end.
    /// </summary>
    public static byte[] ReadBytes(this BinaryReader reader) => reader.ReadBytes((int)reader.szData());
}

/// <summary>
/// Reads and writes <see cref="Header"/>, <see cref="MagicNumber"/> and <see cref="Version"/> in their binary layout.
/// </summary>
public static class HeaderExtension
{
    public static MagicNumber ReadMagicNumber(this BinaryReader reader, int size) => new(reader.ReadBytes(size));

    public static Version ReadVersion(this BinaryReader reader) => Version.FromBytes(reader.ReadBytes(Version.Size));

    /// <summary>
    /// The next 8 bytes as header; when fewer are left, the all-zero header, which no block's header
    /// check accepts.
    /// </summary>
    public static Header ReadHeader(this BinaryReader reader)
    {
        var data = reader.ReadBytes(Header.Size);
        return Header.FromBytes(data.Length < Header.Size ? new byte[Header.Size] : data);
    }

    /// <summary>
    /// The header in the first 8 bytes of data.
    /// </summary>
    public static Header GetHeader(this ReadOnlySpan<byte> data) => Header.FromBytes(data);

    public static void Write(this BinaryWriter writer, Header header) => writer.Write(header.ToBytes());
}

/// <summary>
/// Reads and writes <see cref="VersionExt"/> in its binary layout.
/// </summary>
public static class VersionExtExtension
{
    /// <summary>
    /// The next 16 bytes as version; null when fewer are left.
    /// </summary>
    public static VersionExt? ReadVersionExt(this BinaryReader reader)
    {
        var data = reader.ReadBytes(VersionExt.Size);
        return data.Length < VersionExt.Size ? null : new VersionExt(data);
    }

    /// <summary>
    /// The version in the first 16 bytes of data.
    /// </summary>
    public static VersionExt GetVersionExt(this ReadOnlySpan<byte> data) => new(data);

    public static void Write(this BinaryWriter writer, VersionExt version) => writer.Write(version.ToBytes());
}

/// <summary>
/// Strings in a field of fixed size: UTF-8, padded with zeros; a full field has no terminator.
/// </summary>
public static class ZeroTermStringFactory
{
    /// <summary>
    /// Reads a field of size bytes; the text ends at the first zero.
    /// </summary>
    public static string ReadZeroTermString(this BinaryReader reader, int size)
    {
        var data = reader.ReadBytes(size).AsSpan();
        int end = data.IndexOf((byte)0);
        return Encoding.UTF8.GetString(end < 0 ? data : data[..end]);
    }

    /// <summary>
    /// Reads a UTF-8 text up to its terminating zero; null when the stream ends before it.
    /// </summary>
    public static string? ReadZeroTermString(this Stream stream)
    {
        List<byte> bytes = new();
        int b;
        while ((b = stream.ReadByte()) > 0)
        { bytes.Add((byte)b); }

        return b == 0 ? Encoding.UTF8.GetString(bytes.ToArray()) : null;
    }

    /// <summary>
    /// Writes value in a field of size bytes; whole characters that do not fit are cut off.
    /// </summary>
    public static void WriteAsZeroTermString(this BinaryWriter writer, string value, int size)
    {
        var data = new byte[size];
        Encoding.UTF8.GetEncoder().Convert(value.AsSpan(), data, true, out _, out _, out _);
        writer.Write(data);
    }
}

/// <summary>
/// UTF-8 strings stored as a structure: u32 byte count, then the bytes.
/// </summary>
public static class UTF8StructString
{
    public static string ReadUTF8StructAsString(this BinaryReader reader)
    {
        int length = checked((int)reader.ReadUInt32());
        var data = reader.ReadBytes(length);
        if (data.Length < length) throw new EndOfStreamException("UTF-8 string longer than the data");
        return Encoding.UTF8.GetString(data);
    }

    public static void WriteAsUTF8Struct(this BinaryWriter writer, string value)
    {
        var data = Encoding.UTF8.GetBytes(value);
        writer.Write((uint)data.Length);
        writer.Write(data);
    }
}

/// <summary>
/// How the byte count in front of a length-prefixed string is stored.
/// </summary>
public enum LenStringConverter
{
    /// <summary>A u16 byte count.</summary>
    LenUInt16,
}

/// <summary>
/// Length-prefixed strings: the byte count (see <see cref="LenStringConverter"/>), then the encoded bytes.
/// </summary>
public static class LenStringExtensions
{
    /// <summary>
    /// Bytes of the count.
    /// </summary>
    public static int Size(this LenStringConverter converter) => converter switch
    {
        LenStringConverter.LenUInt16 => sizeof(ushort),
        _ => throw new ArgumentOutOfRangeException(nameof(converter)),
    };

    private static int MaxLength(LenStringConverter converter) => converter switch
    {
        LenStringConverter.LenUInt16 => ushort.MaxValue,
        _ => throw new ArgumentOutOfRangeException(nameof(converter)),
    };

    private static int ReadLength(BinaryReader reader, LenStringConverter converter) => converter switch
    {
        LenStringConverter.LenUInt16 => reader.ReadUInt16(),
        _ => throw new ArgumentOutOfRangeException(nameof(converter)),
    };

    private static void WriteLength(BinaryWriter writer, LenStringConverter converter, int length)
    {
        switch (converter)
        {
            case LenStringConverter.LenUInt16: writer.Write((ushort)length); break;
            default: throw new ArgumentOutOfRangeException(nameof(converter));
        }
    }

    private static int GetLength(ReadOnlySpan<byte> data, LenStringConverter converter) => converter switch
    {
        LenStringConverter.LenUInt16 => BitConverter.ToUInt16(data),
        _ => throw new ArgumentOutOfRangeException(nameof(converter)),
    };

    public static string ReadLenString(this BinaryReader reader, LenStringConverter converter, Encoding encoding)
    {
        int length = ReadLength(reader, converter);
        var data = reader.ReadBytes(length);
        if (data.Length < length) throw new EndOfStreamException("String longer than the data");
        return encoding.GetString(data);
    }

    public static void WriteLenString(this BinaryWriter writer, string value, LenStringConverter converter, Encoding encoding)
    {
        var data = encoding.GetBytes(value);
        if (data.Length > MaxLength(converter)) throw new ArgumentException($"String longer than {MaxLength(converter)} bytes", nameof(value));
        WriteLength(writer, converter, data.Length);
        writer.Write(data);
    }

    /// <summary>
    /// The string at the start of data; rest is set to the bytes after it.
    /// </summary>
    public static string GetLenString(this ReadOnlySpan<byte> data, LenStringConverter converter, Encoding encoding, ref ReadOnlySpan<byte> rest)
    {
        int length = GetLength(data, converter);
        var text = data.Slice(converter.Size(), length);
        rest = data[(converter.Size() + length)..];
        return encoding.GetString(text);
    }
}
