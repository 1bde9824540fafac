using System;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// The static config of the high sense accelerometer sensor that can not be 
    /// changed by the user.
    /// </summary>
    /// <param name="Flags">See AccHighConfig.eFlags for defined flag values</param>
    public record AccHighStaticConfig(byte Flags, AccHighConfig.eDataRate DataRate, AccHighConfig.eLowPassBandwidth FreqLowPass, byte Tbd) : AccStaticConfig
    {
    }
}
