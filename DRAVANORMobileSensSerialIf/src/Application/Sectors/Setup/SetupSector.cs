using DRAVANOR.Device.Sectors;

namespace DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup
{
    public enum SetupSectorTypes : byte
    {
        Setup = 0x60,
    }

    /// <summary>
    /// The setup package as stored: its name and flags, the optional texts and version bounds, and
    /// the firmware image and plug-in assembly as bytes (null when absent).
    /// </summary>
    public class SetupSector : DataSector
    {
        public SetupSector(string name, bool hasConfiguration, string? description, string? serialNumber,
            Version? versionMin, Version? versionMax, byte[]? applicationImageData, byte[]? pluginData)
        {
            Name = name;
            HasConfiguration = hasConfiguration;
            Description = description;
            SerialNumber = serialNumber;
            VersionMin = versionMin;
            VersionMax = versionMax;
            ApplicationImageData = applicationImageData;
            PluginData = pluginData;
        }

        public override byte Type => (byte)SetupSectorTypes.Setup;
        public override ushort Version => 1;

        public string Name { get; }
        public bool HasConfiguration { get; }
        public string? Description { get; }
        public string? SerialNumber { get; }
        public DRAVANOR.Version? VersionMin { get; }
        public DRAVANOR.Version? VersionMax { get; }
        public byte[]? ApplicationImageData { get; }
        public byte[]? PluginData { get; }
    }
}
