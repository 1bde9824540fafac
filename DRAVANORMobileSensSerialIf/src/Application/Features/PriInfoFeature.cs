using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// When, by whom and why a PRI file was made.
    /// </summary>
    public record PriInfoFeature(PriInfo PriInfo) : IFeature
    {
        IFeature IFeature.Clone() => this with { };
    }
}
