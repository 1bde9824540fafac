/*
 * Turns a device Configuration and each of its sub-configurations into NameValueGroup trees of
 * labelled items. The Configuration overload makes one item from Name and nests one group for each
 * sub-config: Ramp, Acc, Record, Trigger, LTL and Device, in that order. Each of those groups is
 * built by the matching overload below. The AccConfig overload first picks the low or high variant
 * by runtime type. Every group comes from NameValueHelper.CreateGroup, fed with values turned into
 * items by ToNVItem with a label and, for some values, a format or a selector.
 */
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

public static class ConfigNameValueGroupExtensions
{
    public static NameValueGroup ToNameValueGroup(this Configuration config)
    {
        NameValueItem n = config.Name.ToNVItem(nameof(config.Name));
        // The name item goes through Yield while the six sub-configs go in as whole groups, so
        // Name is listed ahead of the nested groups in the order written here.
        return NameValueHelper.CreateGroup(nameof(Configuration), n.Yield(),
                                     config.Ramp.ToNameValueGroup(),
                                     config.Acc.ToNameValueGroup(),
                                     config.Record.ToNameValueGroup(),
                                     config.Trigger.ToNameValueGroup(),
                                     config.LTL.ToNameValueGroup(),
                                     config.Device.ToNameValueGroup());
    }

    public static NameValueGroup ToNameValueGroup(this RampConfig config)
    {
        return NameValueHelper.CreateGroup("Ramp", config.TickMS.ToNVItem(nameof(config.TickMS)),
                                     config.IncVal.ToNVItem(nameof(config.IncVal)),
                                     config.MaxVal.ToNVItem(nameof(config.MaxVal)));
    }

    public static NameValueGroup ToNameValueGroup(this AccConfig config)
    { 
        // The branches dispatch on runtime type. Each pattern variable has a concrete static type,
        // so overload resolution sends it to the AccLowConfig or AccHighConfig overload and this
        // method is not re-entered. Any other subtype, and a null config (both patterns fail on
        // null), reaches the IOException.
        if(config is AccLowConfig lowAccConfig)
            return lowAccConfig.ToNameValueGroup();

        if (config is AccHighConfig highAccConfig)
            return highAccConfig.ToNameValueGroup();

        throw new IOException("No available Config-Type detected");
    }

    public static NameValueGroup ToNameValueGroup(this AccHighConfig config)
    {
        // Flags takes its label from nameof, so renaming that property changes its label. The
        // other five labels are fixed strings that carry units, such as Threshold[m/s²] for
        // ActThreshold_Mpss.
        return NameValueHelper.CreateGroup("Acc High",
                                     config.Flags.ToNVItem(nameof(config.Flags)),
                                     config.DataRate.ToNVItem("Data Rate"),
                                     config.FreqLowPass.ToNVItem("Freq LowPass"),
                                     config.FreqHighPass.ToNVItem("Freq HighPass"),
                                     config.ActThreshold_Mpss.ToNVItem("Threshold[m/s²]"),
                                     config.ActTime_Ms.ToNVItem("Act-Time[ms]"));
    }

    public static NameValueGroup ToNameValueGroup(this AccLowConfig config)
    {
        // FixDataRate, NumOfPoints and Filt1BW take their labels from nameof, and the rest use
        // fixed strings. Data Rate and Threshold[m/s²] are the same labels the high variant uses.
        return NameValueHelper.CreateGroup("Acc Low",
                                     config.Range.ToNVItem("Data Range"),
                                     config.DataRate.ToNVItem("Data Rate"), 
                                     config.FixDataRate.ToNVItem(nameof(config.FixDataRate)),
                                     config.NumOfPoints.ToNVItem(nameof(config.NumOfPoints)),
                                     config.Threshold_Mpss.ToNVItem("Threshold[m/s²]"), 
                                     config.Filt1BW.ToNVItem(nameof(config.Filt1BW)),
                                     config.OversamplingRate.ToNVItem("OverSampleRate"));
    }

    public static NameValueGroup ToNameValueGroup(this RecordConfig config)
    {
        return NameValueHelper.CreateGroup("Record",
                                     config.Freq_10thHz.ToNVItem("Record Frequency[1/10 Hz]"),
                                     config.NumEntries.ToNVItem("Num Entries"),
                                     config.SensorFlags.ToNVItem($"Acc Sensor", flag => flag.GetBit(1)),
                                     config.SensorFlags.ToNVItem($"Ramp Sensor", flag => flag.GetBit(2)),
                                     config.SensorFlags.ToNVItem($"Trigger Sensor", flag => flag.GetBit(3)));
    }

    public static NameValueGroup ToNameValueGroup(this TriggerConfig config)
    {
        return NameValueHelper.CreateGroup("Trigger",
                                     config.AlarmThreshold_Mpss.ToNVItem("Acc-Alarm-Threshold[m/s²]", "F3"),
                                     config.TrgThreshold_Mpss.ToNVItem("Acc-Trigger-Threshold[m/s²]", "F3"),
                                     config.HoldThreshold_Mpss.ToNVItem("Acc-Hold-Threshold[m/s²]", "F3"),
                                     config.TrgThresholdTime_Ms.ToNVItem("Acc-Trigger-Window-Time[ms]"),
                                     config.HoldTime_Ms.ToNVItem("Acc-Hold-Time[ms]"),
                                     config.Lvl1_Mpss.ToNVItem("Lvl1-Threshold[m/s²]"),
                                     config.Lvl2_Mpss.ToNVItem("Lvl2-Threshold[m/s²]"),
                                     config.Lvl2Window_Ms.ToNVItem("Lvl2-Window-Time[ms]"));
    }

    public static NameValueGroup ToNameValueGroup(this LTLConfig config)
    {
        return NameValueHelper.CreateGroup("LongTermLog",
            config.SampleTimeSec.ToNVItem("Sample Time[s]"),
            config.AlarmTempMaxDegCelcius.ToNVItem("Alarm Temperature Max [°C]", "F2"),
            config.AlarmMaxSampleTimeSec.ToNVItem("Alarm Max Sample Time [s]"),
            config.AlarmTempMinDegCelcius.ToNVItem("Alarm Temperature Min [°C]", "F2"),
            config.AlarmMinSampleTimeSec.ToNVItem("Alarm Min Sample Time [s]"),
            config.DeltaTempDegCelcius.ToNVItem("Delta Temperature [°C]", "F2"),
            config.PollingTimeSec.ToNVItem("Polling Time[s]"),
            config.EnableLtl.ToNVItem("Enable LTL"),
            config.UseStartTimestamp.ToNVItem("Use Start Time"),
            config.StartTimeStamp.FromY2KTimestamp().ToNVItem("Start Time"),
            config.UseStopTimestamp.ToNVItem("Use Stop Time"),
            config.StopTimeStamp.FromY2KTimestamp().ToNVItem("Stop Time"));
    }

    public static NameValueGroup ToNameValueGroup(this DeviceConfig config)
    {
        return NameValueHelper.CreateGroup("Device",
                                     config.GainCorr.ToNVItem("Gain Correction"),
                                     config.OffsetCorr.ToNVItem("Offset Correction"));
    }
}
