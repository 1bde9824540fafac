using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// The six versions of a device; equal when all six are equal.
    /// </summary>
    public record DeviceVersionFeature(VersionExt ProtoVersion, VersionExt ServiceVersion, VersionExt ApplVersion,
        Header ConfigVersion, Header RecordVersion, Header LogVersion) : IFeature
    {
        IFeature IFeature.Clone() => this with { };
    }
}
