using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// Statistics, counters and long-term log of a device, each parsed and as read, with the raw
    /// memory infos of the four log memories.
    /// </summary>
    public record LogFeature(StatisticLog[] Statistics, byte[] RawData,
        StatisticCounters Counters, byte[] CountersRaw,
        StatisticLog[] LTLs, byte[] LTLRaw,
        byte[] CountMemInfoRaw, byte[] AlarmStateMemInfoRaw, byte[] StatMemInfoRaw, byte[] LTLMemInfoRaw) : IFeature
    {
        IFeature IFeature.Clone() => this with { };
    }
}
