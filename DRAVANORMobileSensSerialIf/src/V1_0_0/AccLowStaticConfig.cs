using System;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// The static config of the low sense accelerometer sensor that can not be 
    /// changed by the user.
    /// </summary>
    public record AccLowStaticConfig(
        AccLowConfig.eRange Range,
        AccLowConfig.eDataRate DataRate,
        AccLowConfig.eFilt1BW Filt1BW,
        AccLowConfig.eOversamplingRate OversamplingRate) : AccStaticConfig
    {

    }
}
