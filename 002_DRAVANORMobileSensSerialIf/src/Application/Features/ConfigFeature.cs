using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// A device configuration, parsed and as its block.
    /// </summary>
    public record ConfigFeature(Configuration Configuration, byte[] ConfigurationRaw) : IFeature
    {
        IFeature IFeature.Clone() => this with { Configuration = Configuration.Clone() };
    }
}
