/*
 * Defines a small sector file format for its own brand: text, blob and pair sectors, their
 * factories, and a converter that maps a SampleFeature to a pair sector plus a value group sector
 * and back. The static constructor registers the file factory once, so that ControlDataWriter and
 * ControlDataReader can resolve the brand, the PRI description and the converter. Each test writes
 * the same sample to a temporary file and reads it back. The variants cover every post-processing
 * combination, corrupted bytes, an unknown sector type and a brand or file type that does not
 * match. A last test parses zero-terminated firmware info strings.
 */
using System.IO;
using System.Text;
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.Device.Sectors.Group;

namespace DRAVANOR.Tests;

/// <summary>
/// Sector files (DRAVANOR.Device.Sectors) written through ControlDataWriter and read back through
/// ControlDataReader, with a brand, file factory and converter of the test's own; firmware infos.
/// </summary>
public class SectorTests
{
    /// <summary>
    /// The brand ties together the factory, the file description and the written files; a read that
    /// asks for another brand gets null.
    /// </summary>
    private static readonly Brand TestBrand = new("SectorTestBrand");

    private sealed record SampleFeature(string Text, byte[] Blob, NameValueGroup Info) : IFeature
    {
        /// <summary>
        /// A `with { }` copy is shallow, so the clone shares the Blob array and the Info group.
        /// </summary>
        IFeature IFeature.Clone() => this with { };
    }

    private sealed class TextSector(string text) : DataSector
    {
        public string Text { get; } = text;
        /// <summary>
        /// Has to equal the id given to TextFactory and the type the pair factory dispatches on.
        /// </summary>
        public override byte Type => 0x21;
        public override ushort Version => 1;
    }

    private sealed class BlobSector(byte[]? data) : BinSector(data)
    {
        public override byte Type => 0x22;
        public override ushort Version => 1;
    }

    private sealed class PairSector(TextSector text, BlobSector blob) : GroupSector
    {
        public TextSector Text { get; } = text;
        public BlobSector Blob { get; } = blob;
        /// <summary>
        /// This order (text first, then blob) is the order the sub-sectors are written and read.
        /// </summary>
        public override IEnumerable<Sector> SubSectors => [Text, Blob];
        public override byte Type => 0x23;
        public override ushort Version => 1;
    }

    /// <summary>
    /// The reader and writer delegates must mirror each other: both treat the text as a UTF-8
    /// struct.
    /// </summary>
    private static readonly DataSectorFactory<TextSector> TextFactory =
        new(0x21, (reader, header) => new TextSector(reader.ReadUTF8StructAsString()), (writer, s) => writer.WriteAsUTF8Struct(s.Text));
    private static readonly DataSectorFactory<BlobSector> BlobFactory = new BinSectorFactor<BlobSector>(0x22);
    /// <summary>
    /// Sub-sector factories are chosen by type byte, and any other type throws ArgumentException.
    /// The result needs exactly one text and one blob, because Single throws on zero or two.
    /// </summary>
    private static readonly GroupSectorFactory<PairSector> PairFactory = new(0x23,
        type => type == 0x21 ? TextFactory : type == 0x22 ? BlobFactory : throw new ArgumentException("sub type"),
        (header, subs) => new PairSector(subs.OfType<TextSector>().Single(), subs.OfType<BlobSector>().Single()));

    private sealed class TestConverter : ISectorConverter
    {
        public IBrand Brand => TestBrand;
        public SectorFileType Type => SectorFileType.PRI;

        public SectorCollection Create(IControlData data, SectorCollectionOptions? options)
        {
            // The factory is looked up by the data's brand, so it is the one the static
            // constructor registered for TestBrand.
            SectorFileFactory factory = SectorFactoryProvider.Instance.GetFileFactory(data.Brand);
            var feature = data.Get<SampleFeature>();
            // With null options the collection gets no post-processing options.
            SectorCollection coll = new(factory, factory.SectorFileDescriptionGet(SectorFileType.PRI)!, options?.Post);
            coll.Add(new PairSector(new TextSector(feature.Text), new BlobSector(feature.Blob)));
            coll.Add(new ValueGroupSector(feature.Info.ToSectorDescr(), feature.Info.ToSectorSubGroups()));
            return coll;
        }

        public void Parse(SectorCollection sectors, IControlData data)
        {
            PairSector pair = sectors.OfType<PairSector>().Single();
            ValueGroupSector group = sectors.OfType<ValueGroupSector>().Single();
            // Parse undoes Create: one pair sector and one value group sector become one
            // SampleFeature.
            data.Replace(new SampleFeature(pair.Text.Text, pair.Blob.Data, ToGroup(group)));
        }

        /// <summary>
        /// Recurses through Subs, so nested groups such as Config come back at any depth.
        /// </summary>
        private static NameValueGroup ToGroup(ValueGroupSector s) => new(s.Descr.Name,
            s.Descr.Items.Select(i => new NameValueItem(i.Name, i.Value)).ToArray(), s.Subs.Select(ToGroup).ToArray());
    }

    private sealed class TestFileFactory : SectorFileFactory
    {
        private static readonly SectorFileDescription Pri = new(new VersionExt("SecTest", 1, 0, 0, "PRI"), SectorFileType.PRI, TestBrand);

        /// <summary>
        /// Only the pair factory and the value group factory are registered; the text and blob
        /// sectors are reached through the pair factory.
        /// </summary>
        public TestFileFactory() => AddRange([PairFactory, ValueGroupSectorFactory.ValueGroupFactory]);

        /// <summary>
        /// The reader finds the PRI description through this map, keyed by the file's VersionExt.
        /// </summary>
        protected override Dictionary<VersionExt, SectorFileDescription> sectorFileVersionMap { get; } = new() { { Pri.Version, Pri } };
        public override Brand Brand => TestBrand;
        /// <summary>
        /// Only PRI has a converter here; every other file type gets null.
        /// </summary>
        public override ISectorConverter? SectorConverterGet(SectorFileType type) => type == SectorFileType.PRI ? new TestConverter() : null;
    }

    /// <summary>
    /// Runs once, before the first test of the class, so the brand is known before any file is
    /// written or read.
    /// </summary>
    static SectorTests() => SectorFactoryProvider.Add(new TestFileFactory());

    /// <summary>
    /// The blob holds 0, 255 and a run of eight 7s, 13 bytes in all; the info holds a nested Config
    /// group.
    /// </summary>
    private static SampleFeature Sample() => new("record 1", [1, 2, 3, 0, 255, 7, 7, 7, 7, 7, 7, 7, 7],
        NameValueHelper.CreateGroup("Device Info", [new NameValueItem("Serial", "A123")], NameValueHelper.CreateGroup("Config", new NameValueItem("Rate", "100"))));

    private static string WriteSample(SectorCollectionOptions? options)
    {
        // GetTempFileName creates an empty file, which the writer then overwrites.
        string path = Path.GetTempFileName();
        var data = new ControlData(TestBrand);
        data.Replace(Sample());
        Assert.True(ControlDataWriter.Write(SectorFileControlFactory.CreateFromData(path, data, SectorFileType.PRI, options), null));
        return path;
    }

    /// <summary>
    /// The cross product of every crypt, CRC and compression value, with only the all-None case
    /// left out.
    /// </summary>
    public static IEnumerable<object[]> OptionValues() =>
        from crypt in Enum.GetValues<CryptTypes>()
        from crc in Enum.GetValues<CrcTypes>()
        from compression in Enum.GetValues<CompressionTypes>()
        where (crypt, crc, compression) != (CryptTypes.None, CrcTypes.None, CompressionTypes.None) // the .ms_pri and setup tests' path
        select new object[] { crypt, crc, compression };

    [Theory]
    [MemberData(nameof(OptionValues))]
    public void WrittenFileReadsBackWithEachPostOption(CryptTypes crypt, CrcTypes crc, CompressionTypes compression)
    {
        var post = new SectorOptions(crypt, crc, compression);
        string path = WriteSample(new SectorCollectionOptions(new SectorOptions(), new SectorOptions(), post, true));

        ISectorFileControl? file = ControlDataReader.ReadPriFile(path, TestBrand, null);

        Assert.NotNull(file);
        SampleFeature read = file.Data.Get<SampleFeature>();
        SampleFeature expected = Sample();
        Assert.Equal(expected.Text, read.Text);
        Assert.Equal(expected.Blob, read.Blob);
        // Records with array members do not compare by content, so items are compared level by
        // level instead of the whole feature.
        Assert.Equal(expected.Info.Items, read.Info.Items);
        Assert.Equal(expected.Info.Groups[0].Items, read.Info.Groups[0].Items);
    }

    [Fact]
    public void CrcCatchesACorruptedBody()
    {
        // Packing with CRC32 and Deflate; the first read proves the file is valid before it is
        // altered.
        string packed = WriteSample(new SectorCollectionOptions(new SectorOptions(), new SectorOptions(),
            new SectorOptions(CryptTypes.None, CrcTypes.CRC32, CompressionTypes.Deflate), true));
        Assert.NotNull(ControlDataReader.ReadPriFile(packed, TestBrand, null));

        byte[] bytes = File.ReadAllBytes(packed);
        // Flips the low bit of the sixth-last byte. The read must then return null rather than
        // throw.
        bytes[^6] ^= 0x01;
        File.WriteAllBytes(packed, bytes);
        Assert.Null(ControlDataReader.ReadPriFile(packed, TestBrand, null));
    }

    [Fact]
    public void FileOfAnotherBrandIsNotRead()
    {
        string path = WriteSample(null);
        // The PRI file is refused both for a foreign brand and when read as a configuration file.
        Assert.Null(ControlDataReader.ReadPriFile(path, new Brand("OtherBrand"), null));
        Assert.Null(ControlDataReader.ReadConfigurationFile(path, TestBrand, null));
    }

    [Fact]
    public void SectorTypeNoFactoryKnowsThrowsMissingFactory()
    {
        string path = WriteSample(null);
        byte[] bytes = File.ReadAllBytes(path);
        // body starts after magic, format, VersionExt, type, brand, post options and body length
        int body = 4 + 2 + VersionExt.Size + 1 + 2 + Encoding.UTF8.GetByteCount(TestBrand.Name) + 3 + 4;
        // Confirms the offset: the first body byte is the type of the pair sector, the first
        // sector Create adds.
        Assert.Equal(0x23, bytes[body]);
        // No registered factory knows 0x7F, so the read throws MissingFactoryException instead of
        // returning null.
        bytes[body] = 0x7F;
        File.WriteAllBytes(path, bytes);

        Assert.Throws<MissingFactoryException>(() => ControlDataReader.ReadPriFile(path, TestBrand, null));
    }

    /// <summary>
    /// Every field becomes its UTF-8 bytes followed by one zero byte.
    /// </summary>
    private static byte[] InfoBytes(params string[] fields) => fields.SelectMany(f => Encoding.UTF8.GetBytes(f).Append((byte)0)).ToArray();

    [Fact]
    public void FirmwareInfoBytesParseIntoOneAndSeveralInfos()
    {
        byte[] one = InfoBytes("MobileSens Service", "MobileSens", "1.2.3", "2024-01-15", "12:00:00", "r100");
        // The second info's empty revision is a lone zero byte at the very end.
        byte[] two = [.. one, .. InfoBytes("MobileSens Updater", "MobileSens", "1.0.0", "2024-02-01", "08:30:00", "")];

        Maybe<FirmwareInfo[]> infos = FirmwareInfoFactory.ReadFirmwareInfosZeroTermStrings(new MemoryStream(two));
        Assert.True(infos.IsOk);
        Assert.Equal(["MobileSens Service", "MobileSens Updater"], infos.Value.Select(i => i.Name));
        Assert.Equal("", infos.Value[1].Revision);

        // Dropping three bytes removes "00" and the terminator of "r100", leaving an unterminated
        // "r1" and a null result.
        Assert.Null(FirmwareInfoFactory.ReadFirmwareDataZeroTermStrings(one[..^3]));
        // Dropping only the final zero spoils the whole read, not just the second info.
        Assert.True(FirmwareInfoFactory.ReadFirmwareInfosZeroTermStrings(new MemoryStream(two[..^1])).IsNothing);
    }
}
