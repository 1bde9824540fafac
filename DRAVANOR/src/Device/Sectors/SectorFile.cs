namespace DRAVANOR.Device.Sectors
{
    /// <summary>
    /// What a sector file holds; one byte in the file header.
    /// </summary>
    public enum SectorFileType : byte
    {
        /// <summary>Export of all device data.</summary>
        PRI = 1,
        /// <summary>A device configuration.</summary>
        CONFIG = 2,
        /// <summary>A setup package.</summary>
        SETUP = 3,
        /// <summary>Compressed data.</summary>
        COMPRESSED = 4,
    }

    /// <summary>
    /// Identifies a kind of sector file of a brand: its version (with the kind in the extension),
    /// its type and the brand.
    /// </summary>
    public class SectorFileDescription
    {
        public SectorFileDescription(VersionExt version, SectorFileType type, Brand brand)
        {
            Version = version;
            Type = type;
            Brand = brand;
        }

        public VersionExt Version { get; }
        public SectorFileType Type { get; }
        public Brand Brand { get; }

        public override string ToString() => $"{Brand.Name} {Type} {Version}";
    }

    /// <summary>
    /// No factory (file factory of a brand, file description or sector factory) for what a file
    /// or a collection holds.
    /// </summary>
    public class MissingFactoryException : Exception
    {
        public MissingFactoryException(string message) : base(message) { }
    }

    /// <summary>
    /// The sector files of one brand: their descriptions, the factories of their sectors and the
    /// converters between a file type and the control data.
    /// </summary>
    public abstract class SectorFileFactory
    {
        private readonly Dictionary<byte, ISectorFactory> _factories = new();

        protected abstract Dictionary<VersionExt, SectorFileDescription> sectorFileVersionMap { get; }

        public abstract Brand Brand { get; }

        /// <summary>
        /// The converter of the file type, null when the brand has none.
        /// </summary>
        public abstract ISectorConverter? SectorConverterGet(SectorFileType type);

        /// <summary>
        /// Registers sector factories by their type; two factories of one type throw.
        /// </summary>
        protected void AddRange(IEnumerable<ISectorFactory> factories)
        {
            foreach (ISectorFactory factory in factories)
            { _factories.Add(factory.Type, factory); }
        }

        public SectorFileDescription? SectorFileDescriptionGet(SectorFileType type)
            => sectorFileVersionMap.Values.FirstOrDefault(d => d.Type == type);

        public SectorFileDescription? SectorFileDescriptionGet(VersionExt version)
            => sectorFileVersionMap.TryGetValue(version, out SectorFileDescription? descr) ? descr : null;

        /// <summary>
        /// The factory of a top-level sector type; throws <see cref="MissingFactoryException"/>.
        /// </summary>
        public ISectorFactory GetSectorFactory(byte type)
            => _factories.TryGetValue(type, out ISectorFactory? factory) ? factory
                : throw new MissingFactoryException($"No sector factory for type 0x{type:X2} of brand {Brand.Name}");
    }

    /// <summary>
    /// The registered sector file factories, one per brand.
    /// </summary>
    public class SectorFactoryProvider
    {
        private static readonly Lazy<SectorFactoryProvider> _instance = new(() => new SectorFactoryProvider());
        private readonly Dictionary<string, SectorFileFactory> _fileFactories = new();

        private SectorFactoryProvider() { }

        public static SectorFactoryProvider Instance => _instance.Value;

        /// <summary>
        /// Registers the file factory of its brand (replacing an earlier one).
        /// </summary>
        public static void Add(SectorFileFactory factory)
        {
            lock (Instance._fileFactories)
            { Instance._fileFactories[factory.Brand.Name] = factory; }
        }

        /// <summary>
        /// The file factory of the brand; throws <see cref="MissingFactoryException"/>.
        /// </summary>
        public SectorFileFactory GetFileFactory(IBrand brand)
        {
            lock (_fileFactories)
            {
                return _fileFactories.TryGetValue(brand.Name, out SectorFileFactory? factory) ? factory
                    : throw new MissingFactoryException($"No sector file factory for brand {brand.Name}");
            }
        }
    }

    /// <summary>
    /// Converts between the sectors of one file type of a brand and the control data.
    /// </summary>
    public interface ISectorConverter
    {
        IBrand Brand { get; }
        SectorFileType Type { get; }

        /// <summary>
        /// Fills <paramref name="data"/> from the sectors read from a file.
        /// </summary>
        void Parse(SectorCollection sectors, IControlData data);

        /// <summary>
        /// The sectors of a file holding <paramref name="data"/>.
        /// </summary>
        SectorCollection Create(IControlData data, SectorCollectionOptions? options);
    }

    /// <summary>
    /// The sectors of one sector file, with the file factory that reads and writes them.
    /// </summary>
    public class SectorCollection : IEnumerable<Sector>
    {
        private readonly List<Sector> _sectors = new();

        /// <param name="post">Options applied to the whole body of the file; null stores it as is.</param>
        public SectorCollection(SectorFileFactory factory, SectorFileDescription description, SectorOptions? post)
        {
            Factory = factory;
            Description = description;
            Post = post;
        }

        public SectorFileFactory Factory { get; }
        public SectorFileDescription Description { get; }
        public SectorOptions? Post { get; }

        public int Count => _sectors.Count;

        public void Add(Sector sector) => _sectors.Add(sector);

        public void AddRange(IEnumerable<Sector> sectors) => _sectors.AddRange(sectors);

        public IEnumerator<Sector> GetEnumerator() => _sectors.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
