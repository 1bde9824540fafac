using System.Text;

namespace DRAVANOR;

/// <summary>
/// A version Major.Minor.Patch; binary 4 bytes: Major u8, Minor u8, Patch (release) u16.
/// </summary>
public sealed class Version : IEquatable<Version>, IComparable<Version>, ICloneable<Version>
{
    public const int Size = 4;

    /// <summary>
    /// Which parts two versions must agree in to be compatible.
    /// </summary>
    [Flags]
    public enum CompatibleValueMask
    {
        /// <summary>Same major.</summary>
        Major = 0x01,
        /// <summary>Same minor.</summary>
        Revision = 0x02,
        /// <summary>Same major and the other minor is at least this minor.</summary>
        compat_minor = 0x04,
    }

    public static Version Default { get; } = new(0, 0, 0);

    public Version(byte Major, byte Minor, ushort Patch)
    {
        this.Major = Major;
        this.Minor = Minor;
        this.Patch = Patch;
    }

    public byte Major { get; }
    public byte Minor { get; }
    public ushort Patch { get; }
    public ushort Release => Patch;

    /// <summary>
    /// Same major and minor; the patch may differ.
    /// </summary>
    public bool IsCompatible(Version other) => IsCompatible(other, CompatibleValueMask.Major | CompatibleValueMask.Revision);

    public bool IsCompatible(Version other, CompatibleValueMask mask)
    {
        if (mask.HasFlag(CompatibleValueMask.Major) && Major != other.Major) return false;
        if (mask.HasFlag(CompatibleValueMask.Revision) && Minor != other.Minor) return false;
        if (mask.HasFlag(CompatibleValueMask.compat_minor) && (Major != other.Major || other.Minor < Minor)) return false;
        return true;
    }

    public int CompareTo(Version? other)
    {
        if (other is null) return 1;
        int c = Major.CompareTo(other.Major);
        if (c != 0) return c;
        c = Minor.CompareTo(other.Minor);
        return c != 0 ? c : Patch.CompareTo(other.Patch);
    }

    public Version Clone() => new(Major, Minor, Patch);

    public bool Equals(Version? other) => other is not null && Major == other.Major && Minor == other.Minor && Patch == other.Patch;
    public override bool Equals(object? obj) => obj is Version other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Major, Minor, Patch);
    public override string ToString() => $"{Major}.{Minor}.{Patch}";

    public static Version FromBytes(ReadOnlySpan<byte> data) =>
        new(data[0], data[1], (ushort)(data[2] | data[3] << 8));

    public void WriteTo(Span<byte> data)
    {
        data[0] = Major;
        data[1] = Minor;
        data[2] = (byte)Patch;
        data[3] = (byte)(Patch >> 8);
    }
}

/// <summary>
/// Four ASCII characters that mark a data block.
/// </summary>
public sealed class MagicNumber : IEquatable<MagicNumber>
{
    public const int Size = 4;

    private readonly byte[] _data;

    public MagicNumber(ReadOnlySpan<byte> data)
    {
        _data = data.ToArray();
    }

    public static MagicNumber FromString(string magic) => new(Encoding.ASCII.GetBytes(magic));

    public ReadOnlySpan<byte> Data => _data;

    public bool Equals(MagicNumber? other) => other is not null && _data.AsSpan().SequenceEqual(other._data);
    public override bool Equals(object? obj) => obj is MagicNumber other && Equals(other);
    public override int GetHashCode() => _data.Aggregate(17, (h, b) => h * 31 + b);
    public override string ToString() => Encoding.ASCII.GetString(_data);
}

/// <summary>
/// A block header; binary 8 bytes: 4 ASCII MagicNumber + Version.
/// </summary>
public sealed class Header : IEquatable<Header>, ICloneable<Header>
{
    public const int Size = MagicNumber.Size + Version.Size;

    public Header(MagicNumber Magic, Version Version)
    {
        this.Magic = Magic;
        this.Version = Version;
    }

    public MagicNumber Magic { get; }
    public Version Version { get; }

    /// <summary>
    /// Same magic number and a version compatible with this one under mask.
    /// </summary>
    public bool CheckCompability(Header other, Version.CompatibleValueMask mask) =>
        other is not null && Magic.Equals(other.Magic) && Version.IsCompatible(other.Version, mask);

    public Header Clone() => new(Magic, Version.Clone());

    public bool Equals(Header? other) => other is not null && Magic.Equals(other.Magic) && Version.Equals(other.Version);
    public override bool Equals(object? obj) => obj is Header other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Magic, Version);
    public override string ToString() => $"{Magic} {Version}";

    public static Header FromBytes(ReadOnlySpan<byte> data) =>
        new(new MagicNumber(data[..MagicNumber.Size]), Version.FromBytes(data[MagicNumber.Size..Size]));

    public byte[] ToBytes()
    {
        var data = new byte[Size];
        Magic.Data.CopyTo(data);
        Version.WriteTo(data.AsSpan(MagicNumber.Size));
        return data;
    }
}

/// <summary>
/// A version with a serial and an extension; binary 16 bytes: 8 ASCII serial (zero padded) +
/// Version + 4 ASCII ext (zero padded).
/// </summary>
public sealed class VersionExt : IEquatable<VersionExt>, ICloneable<VersionExt>
{
    public const int Size = 16;
    public const int SerialSize = 8;
    public const int ExtSize = 4;

    public static VersionExt Default { get; } = new(string.Empty, Version.Default, string.Empty);

    public VersionExt(string serial, Version version, string ext)
    {
        if (serial.Length > SerialSize) throw new ArgumentException($"Serial longer than {SerialSize} characters", nameof(serial));
        if (ext.Length > ExtSize) throw new ArgumentException($"Ext longer than {ExtSize} characters", nameof(ext));
        Serial = serial;
        Version = version;
        Ext = ext;
    }

    public VersionExt(string serial, byte major, byte minor, ushort release, string ext = "")
        : this(serial, new Version(major, minor, release), ext)
    {
    }

    /// <summary>
    /// From the 16 bytes of the binary layout.
    /// </summary>
    public VersionExt(ReadOnlySpan<byte> data)
    {
        if (data.Length < Size) throw new ArgumentException($"VersionExt needs {Size} bytes", nameof(data));
        Serial = ReadAscii(data[..SerialSize]);
        Version = Version.FromBytes(data[SerialSize..(SerialSize + Version.Size)]);
        Ext = ReadAscii(data[(SerialSize + Version.Size)..Size]);
    }

    public string Serial { get; }
    public Version Version { get; }
    public string Ext { get; }

    public VersionExt Clone() => new(Serial, Version.Clone(), Ext);

    public byte[] ToBytes()
    {
        var data = new byte[Size];
        Encoding.ASCII.GetBytes(Serial, data.AsSpan(0, SerialSize));
        Version.WriteTo(data.AsSpan(SerialSize));
        Encoding.ASCII.GetBytes(Ext, data.AsSpan(SerialSize + Version.Size, ExtSize));
        return data;
    }

    public bool Equals(VersionExt? other) => other is not null && Serial == other.Serial && Version.Equals(other.Version) && Ext == other.Ext;
    public override bool Equals(object? obj) => obj is VersionExt other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Serial, Version, Ext);
    public override string ToString() => Ext.Length == 0 ? $"{Serial} {Version}" : $"{Serial} {Version} {Ext}";

    private static string ReadAscii(ReadOnlySpan<byte> data)
    {
        int end = data.IndexOf((byte)0);
        return Encoding.ASCII.GetString(end < 0 ? data : data[..end]);
    }
}
