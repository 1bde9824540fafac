using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The firmware info an image carries.
    /// </summary>
    public sealed record UpdaterImageInfo(FirmwareInfo FirmwareInfo);

    /// <summary>
    /// One firmware image of an image file (<see cref="UpdateHelper"/>): its header fields and its bytes as
    /// they are sent to the device (header included).
    /// </summary>
    public sealed class UpdaterImage
    {
        public UpdaterImage(IBrand brand, FirmwareType type, VersionExt version, UpdaterImageInfo info, byte[] data)
        {
            Brand = brand;
            Type = type;
            Version = version;
            Info = info;
            Data = data;
        }

        /// <summary>The device the image is built for (from its firmware info).</summary>
        public string Device => Info.FirmwareInfo.Device;

        /// <summary>The name of the image (from its firmware info).</summary>
        public string Name => Info.FirmwareInfo.Name;

        public IBrand Brand { get; }

        public FirmwareType Type { get; }

        /// <summary>The application version the device reports once the image runs.</summary>
        public VersionExt Version { get; }

        /// <summary>Size of the image in bytes.</summary>
        public uint Size => (uint)Data.Length;

        public UpdaterImageInfo Info { get; }

        /// <summary>The image bytes, header included.</summary>
        public byte[] Data { get; }
    }
}
