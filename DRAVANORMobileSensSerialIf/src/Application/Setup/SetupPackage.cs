/*
 * Holds one immutable setup package: a name, an optional description, serial number and version
 * range, and optional raw application-image and plugin bytes together with the objects built from
 * them. Create is the public way in. It passes the raw bytes to UpdateHelper.ParseApplicationImage
 * and SetupPackageExtensions.LoadPlugin and stores both the bytes and the results, so each Has...
 * property can check the pair. Clone builds a new package from the current values without parsing
 * or loading again.
 */
using DRAVANOR.MobileSens.SerialIf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace DRAVANOR.MobileSens.SerialIf.Application.Setup
{

    public sealed class SetupPackage : ICloneable<SetupPackage>
    {
        public string Name { get;  }
        public bool HasConfiguration { get; }
        public string? Description { get; }
        /// <summary>
        /// The MemberNotNullWhen attributes on the Has... properties let callers use the matching
        /// nullable member without a null check once they have tested the flag.
        /// </summary>
        [MemberNotNullWhen(true,nameof(Description))]
        public bool HasDescription => Description != null;
        public string? SerialNumber { get;  }
        [MemberNotNullWhen(true, nameof(SerialNumber))]
        public bool HasSerialNumber => SerialNumber != null;
        public Version? VersionMin { get;  }
        [MemberNotNullWhen(true, nameof(VersionMin))]
        public bool HasVersionMin => VersionMin != null;
        public Version? VersionMax { get;  }
        [MemberNotNullWhen(true, nameof(VersionMax))]
        public bool HasVersionMax => VersionMax != null;
        public byte[]? ApplicationImageData { get;  }
        public UpdaterImage? ApplicationImage { get; }
        /// <summary>
        /// True only when both the raw bytes and the parsed image are set; a package with bytes but
        /// no parsed image counts as having no image.
        /// </summary>
        [MemberNotNullWhen(true, nameof(ApplicationImageData), nameof(ApplicationImage))]
        public bool HasImage => ApplicationImageData != null && ApplicationImage != null;

        public byte[]? PluginData { get; }
        public ISetupPlugin? Plugin { get; }
        [MemberNotNullWhen(true, nameof(PluginData), nameof(Plugin))]
        public bool HasPlugin => PluginData != null && Plugin != null;
        /// <summary>
        /// Private, so packages come only from Create or Clone; every value is set once here and no
        /// property has a setter.
        /// </summary>
        private SetupPackage(string name, bool hasConfiguration, string? description, string? serialNumber, Version? versionMin, Version? versionMax, byte[]? applicationImageData, UpdaterImage? applicationImage, byte[]? pluginData, ISetupPlugin? plugin)
        {
            this.Name = name;
            this.HasConfiguration = hasConfiguration;
            this.Description = description;
            this.SerialNumber = serialNumber;
            this.VersionMin = versionMin;
            this.VersionMax = versionMax;
            this.ApplicationImage = applicationImage;
            this.ApplicationImageData = applicationImageData;
            this.Plugin = plugin;
            this.PluginData = pluginData;
        }
        /// <summary>
        /// ignoreErrors is handed on to ParseApplicationImage only; plugin loading gets just the
        /// bytes.
        /// </summary>
        public static SetupPackage Create(string name, bool hasConfiguration, string? description, string? serialNumber, Version? versionMin, Version? versionMax, byte[]? applicationImageData, byte[]? pluginData, bool ignoreErrors = false)
        {
            return new SetupPackage(name: name, 
                hasConfiguration: hasConfiguration,
                description: description, 
                serialNumber: serialNumber, 
                versionMin: versionMin, 
                versionMax: versionMax, 
                applicationImageData: applicationImageData,
                applicationImage: UpdateHelper.ParseApplicationImage(applicationImageData,ignoreErrors), 
                pluginData: pluginData,
                plugin: SetupPackageExtensions.LoadPlugin(pluginData));
        }
        /// <summary>
        /// The versions are cloned and the byte arrays go through CloneDeep, while the parsed image
        /// and the plugin are passed as the same references, so both packages share those objects.
        /// </summary>
        public SetupPackage Clone()
        {
            return new SetupPackage(name: this.Name, 
                hasConfiguration: this.HasConfiguration, 
                description: this.Description,
                serialNumber: this.SerialNumber, 
                versionMin: this.VersionMin?.Clone(), 
                versionMax: this.VersionMax?.Clone(), 
                applicationImageData: this.ApplicationImageData?.CloneDeep(), 
                applicationImage: this.ApplicationImage, 
                pluginData: this.PluginData?.CloneDeep(),
                plugin:this.Plugin);
        }
    }
}
