using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// The setup package a setup file holds.
    /// </summary>
    public record SetupFeature(SetupPackage Setup) : IFeature
    {
        IFeature IFeature.Clone() => this with { Setup = Setup.Clone() };
    }
}
