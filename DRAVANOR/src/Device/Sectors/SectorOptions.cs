namespace DRAVANOR.Device.Sectors
{
    /// <summary>
    /// How a block of sectors is stored: encryption, checksum and compression.
    /// </summary>
    public class SectorOptions : ICloneable<SectorOptions>
    {
        public SectorOptions() { }

        public SectorOptions(CryptTypes crypt, CrcTypes crc, CompressionTypes compression)
        {
            Crypt = crypt;
            CRC = crc;
            Compression = compression;
        }

        public CryptTypes Crypt { get; set; } = CryptTypes.None;
        public CrcTypes CRC { get; set; } = CrcTypes.None;
        public CompressionTypes Compression { get; set; } = CompressionTypes.None;

        public SectorOptions Clone() => new(Crypt, CRC, Compression);

        public override string ToString() =>
            $"{CryptHelper.GetCryptName(Crypt)}/{CRCHelpers.GetCRCName(CRC)}/{CompressionHelper.GetCompressionName(Compression)}";
    }

    /// <summary>
    /// The options of a sector file: those for public and for internal sectors, and the post
    /// options applied to the whole body of the file when <see cref="EnPost"/> is set.
    /// </summary>
    public class SectorCollectionOptions
    {
        public SectorCollectionOptions(SectorOptions @public, SectorOptions @internal, SectorOptions post, bool enPost)
        {
            Public = @public;
            Internal = @internal;
            PostValue = post;
            EnPost = enPost;
        }

        public SectorOptions Public { get; }
        public SectorOptions Internal { get; }
        /// <summary>The post options, kept whether or not they are enabled.</summary>
        public SectorOptions PostValue { get; }
        public bool EnPost { get; }

        /// <summary>The post options when enabled, else null (body stored as is).</summary>
        public SectorOptions? Post => EnPost ? PostValue : null;
    }
}
