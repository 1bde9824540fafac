using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// The record memory of a device: parsed and as read (the raw image is what a PRI file stores).
    /// </summary>
    public record RecordFeature(RecordData RecordData, byte[] RawData) : IFeature
    {
        IFeature IFeature.Clone() => this with { };
    }
}
