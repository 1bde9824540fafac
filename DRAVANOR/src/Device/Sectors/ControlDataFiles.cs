using System.IO;

namespace DRAVANOR.Device
{
    /// <summary>
    /// A sector file and the control data it holds (or is to hold).
    /// </summary>
    public interface ISectorFileControl
    {
        string Path { get; }
        Sectors.SectorFileType Type { get; }
        IControlData Data { get; }
        /// <summary>Options to write the file with; null for a file read.</summary>
        Sectors.SectorCollectionOptions? Options { get; }
    }
}

namespace DRAVANOR.Device.Sectors
{
    internal sealed class SectorFileControl : ISectorFileControl
    {
        public SectorFileControl(string path, SectorFileType type, IControlData data, SectorCollectionOptions? options)
        {
            Path = path;
            Type = type;
            Data = data;
            Options = options;
        }

        public string Path { get; }
        public SectorFileType Type { get; }
        public IControlData Data { get; }
        public SectorCollectionOptions? Options { get; }
    }

    public static class SectorFileControlFactory
    {
        /// <summary>
        /// A file of <paramref name="type"/> at <paramref name="path"/> that is to hold
        /// <paramref name="data"/>; <see cref="ControlDataWriter.Write"/> writes it.
        /// </summary>
        public static ISectorFileControl CreateFromData(string path, IControlData data, SectorFileType type, SectorCollectionOptions? options)
            => new SectorFileControl(path, type, data, options);
    }

    public static class ControlDataWriter
    {
        /// <summary>
        /// Converts the control's data with its brand's converter for the file type and writes the
        /// sector file; false (and the action set to error) when that fails.
        /// </summary>
        public static bool Write(ISectorFileControl control, IProgressAction? action)
        {
            try
            {
                SectorFileFactory factory = SectorFactoryProvider.Instance.GetFileFactory(control.Data.Brand);
                ISectorConverter converter = factory.SectorConverterGet(control.Type)
                    ?? throw new MissingFactoryException($"No converter for {control.Type} files of brand {control.Data.Brand.Name}");
                SectorCollection collection = converter.Create(control.Data, control.Options);

                using (MemoryStream ms = new())
                {
                    SectorFileIO.Write(ms, collection, action);
                    File.WriteAllBytes(control.Path, ms.ToArray());
                }
                action?.Complete();
                return true;
            }
            catch (Exception e)
            {
                action?.SetError(e.Message.ToFixedString());
                return false;
            }
        }
    }

    public static class ControlDataReader
    {
        public static ISectorFileControl? ReadPriFile(string path, IBrand brand, ICountAction? action)
            => Read(path, SectorFileType.PRI, null, brand, action);

        public static ISectorFileControl? ReadConfigurationFile(string path, IBrand brand, ICountAction? action)
            => Read(path, SectorFileType.CONFIG, null, brand, action);

        public static ISectorFileControl? ReadSetupFile(string path, ISectorConverter converter, IBrand brand, ICountAction? action)
            => Read(path, SectorFileType.SETUP, converter, brand, action);

        /// <summary>
        /// Reads a sector file of <paramref name="type"/> and <paramref name="brand"/> and fills a
        /// new control data with <paramref name="converter"/> (or the brand's converter of the type).
        /// Null when the file cannot be read, is of another brand or type, or its data is invalid;
        /// throws <see cref="MissingFactoryException"/> when no factory knows the brand, the file's
        /// description or one of its sector types.
        /// </summary>
        private static ISectorFileControl? Read(string path, SectorFileType type, ISectorConverter? converter, IBrand brand, ICountAction? action)
        {
            try
            {
                using BinaryReader reader = new(new MemoryStream(File.ReadAllBytes(path), false));
                SectorFileIO.FileHead head = SectorFileIO.ReadHead(reader);
                if (head.BrandName != brand.Name || head.Type != type)
                {
                    action?.SetError($"Not a {type} file of {brand.Name}".ToFixedString());
                    return null;
                }

                SectorFileFactory factory = SectorFactoryProvider.Instance.GetFileFactory(brand);
                SectorFileDescription description = factory.SectorFileDescriptionGet(head.Version)
                    ?? throw new MissingFactoryException($"Unknown sector file {head.Version} of brand {brand.Name}");
                if (description.Type != type)
                {
                    action?.SetError($"Not a {type} file of {brand.Name}".ToFixedString());
                    return null;
                }

                converter ??= factory.SectorConverterGet(type)
                    ?? throw new MissingFactoryException($"No converter for {type} files of brand {brand.Name}");

                SectorCollection sectors = SectorFileIO.ReadBody(reader, head, factory, description, action);
                ControlData data = new(brand);
                converter.Parse(sectors, data);
                action?.Complete();
                return new SectorFileControl(path, type, data, null);
            }
            catch (MissingFactoryException e)
            {
                action?.SetError(e.Message.ToFixedString());
                throw;
            }
            catch (Exception e)
            {
                action?.SetError(e.Message.ToFixedString());
                return null;
            }
        }
    }
}
