using System.Text;
using DRAVANOR.SerialIf;

namespace DRAVANOR.Tests;

public class CoreTests
{
    [Fact]
    public void HeaderAndVersionExt_BinaryLayoutRoundTrip()
    {
        var header = new Header(MagicNumber.FromString("STAT"), new Version(1, 2, 0x0304));
        var version = new VersionExt("MobSenS", 1, 0, 0x0102, "SERV");
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(header);
        writer.Write(version);

        Assert.Equal("535441540102" + "0403" + "4D6F6253656E5300" + "01000201" + "53455256",
            Convert.ToHexString(stream.ToArray()));

        stream.Position = 0;
        var reader = new BinaryReader(stream);
        Assert.Equal(header, reader.ReadHeader());
        Assert.Equal(version, reader.ReadVersionExt());
        // Nothing left: the all-zero header.
        Assert.Equal(Header.FromBytes(new byte[Header.Size]), reader.ReadHeader());
    }

    [Fact]
    public void Header_CompatibilityMasks()
    {
        var record = new Header(MagicNumber.FromString("RECO"), new Version(1, 1, 0));
        Header Read(byte major, byte minor) => new(MagicNumber.FromString("RECO"), new Version(major, minor, 7));

        Assert.True(record.CheckCompability(Read(1, 2), Version.CompatibleValueMask.compat_minor));
        Assert.False(record.CheckCompability(Read(1, 0), Version.CompatibleValueMask.compat_minor));
        Assert.False(record.CheckCompability(Read(2, 1), Version.CompatibleValueMask.compat_minor));
        Assert.True(record.CheckCompability(Read(1, 1), Version.CompatibleValueMask.Major | Version.CompatibleValueMask.Revision));
        Assert.False(record.CheckCompability(Read(1, 2), Version.CompatibleValueMask.Major | Version.CompatibleValueMask.Revision));
        Assert.False(record.CheckCompability(new Header(MagicNumber.FromString("STAT"), new Version(1, 1, 0)), Version.CompatibleValueMask.Major));
    }

    [Fact]
    public void Maybe_EqualsBareValue()
    {
        // As SerialIfDevice compares its current mode with a target mode.
        Maybe<SerialIfMode> mode = new SerialIfMode(SerialIfProtocol.BootMode.Name,
            new VersionExt(SerialIfProtocol.BootMode.Version.ToBytes()), SerialIfProtocol.BootMode.ID);
        Assert.True(mode.Equals(SerialIfProtocol.BootMode));
        Assert.False(mode.Equals(SerialIfProtocol.BootMode with { ID = 0x01 }));
        Assert.False(Maybe<SerialIfMode>.Nothing.Equals(SerialIfProtocol.BootMode));
        Assert.Equal(SerialIfProtocol.BootMode, Maybe<SerialIfMode>.Nothing.ValueOrDefault(SerialIfProtocol.BootMode));
    }

    [Fact]
    public void Result_ErrorAndValueConversions()
    {
        Result<int, string> value = 5;
        Result<int, string> error = "bad";
        Result<string> dropped = error;

        Assert.True(value.IsOk);
        Assert.Equal(5, (int)value);
        Assert.True(((Result<string>)value).IsOk);
        Assert.Equal("bad", dropped.Error);
        Assert.Throws<InvalidOperationException>(() => error.Value);
        Assert.Equal("bad", error.OnOk(v => v * 2).Error);
        Assert.Equal(10, value.OnOk(v => v * 2).Value);

        Result<IString> fixedError = Result.FromError("failed");
        Result<double, IString> typedError = "failed".ToFixedResult<double>();
        Assert.Equal("failed", fixedError.Error.Value);
        Assert.Equal("failed", typedError.Error.ToString());
        Assert.True(((Result<IString>)Result.Ok).IsOk);
        Assert.Equal("first", new Result<string>("first").Combine("second").Error);
    }

    [Fact]
    public void Y2KTimestamp_Conversion()
    {
        Assert.Equal(new DateTime(2000, 1, 2, 0, 0, 1, DateTimeKind.Utc), Y2KTimeTools.FromY2KTimestamp(86401));
        Assert.Equal(86401u, Y2KTimeTools.ToY2KTimestamp(new DateTime(2000, 1, 2, 0, 0, 1, DateTimeKind.Utc).ToLocalTime()));

        var stream = new MemoryStream();
        new BinaryWriter(stream).WriteAsY2KTimestamp(new DateOnly(2024, 2, 29));
        stream.Position = 0;
        Assert.Equal(new DateOnly(2024, 2, 29), new BinaryReader(stream).ReadDateFromY2KTimestamp());
        Assert.Equal(new Y2KTimestamp(0).ToDateTime(), Y2KTimeTools.Epoch);
    }

    [Fact]
    public void LengthPrefixedAndZeroTerminatedStrings()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.WriteLenString("Gerät", LenStringConverter.LenUInt16, Encoding.UTF8);
        writer.WriteLenString("", LenStringConverter.LenUInt16, Encoding.UTF8);
        writer.WriteAsZeroTermString("name", 8);
        writer.WriteAsZeroTermString("exactly8", 8);
        writer.WriteAsZeroTermString("too long text", 8);
        byte[] data = stream.ToArray();

        Assert.Equal("0600" + "476572C3A474" + "0000" + "6E616D6500000000", Convert.ToHexString(data, 0, 18));

        ReadOnlySpan<byte> rest = data;
        Assert.Equal("Gerät", rest.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref rest));
        Assert.Equal("", rest.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref rest));
        Assert.Equal(24, rest.Length);

        var reader = new BinaryReader(new MemoryStream(data));
        Assert.Equal("Gerät", reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8));
        Assert.Equal("", reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8));
        Assert.Equal("name", reader.ReadZeroTermString(8));
        Assert.Equal("exactly8", reader.ReadZeroTermString(8));
        Assert.Equal("too long", reader.ReadZeroTermString(8));
    }

    [Fact]
    public void SegmentedStream_PositionsRelativeToSegment()
    {
        var inner = new MemoryStream(Enumerable.Range(0, 100).Select(i => (byte)i).ToArray()) { Position = 10 };
        var segment = new SegmentedStream(inner, 20);

        Assert.Equal(10, segment.StartPosition);
        Assert.Equal(0, segment.Position);
        Assert.Equal(10, segment.ReadByte());

        // Reading ends at the end of the segment.
        var buffer = new byte[50];
        Assert.Equal(19, segment.Read(buffer, 0, buffer.Length));
        Assert.Equal(0, segment.szData());
        Assert.Equal(30, inner.Position);

        // The position lives in the inner stream.
        inner.Position = 15;
        Assert.Equal(5, segment.Position);
        segment.Position = 20;

        // A segment of a segment starts where its parent stands; closing it leaves the parent usable.
        segment.Position = 4;
        using (var sub = new SegmentedStream(segment, 4))
        {
            Assert.Equal(4, sub.StartPosition);
            sub.Position = sub.Length;
        }
        Assert.Equal(8, segment.Position);
        Assert.Equal(18, segment.ReadByte());

        Assert.Same(inner, segment.TakeStream());
        Assert.Null(segment.TakeStream());
        Assert.True(inner.CanRead);
    }
}
