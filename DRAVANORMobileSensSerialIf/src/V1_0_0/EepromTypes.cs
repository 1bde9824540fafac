/*
 * Defines immutable record types for trigger thresholds and timings, log memory details and usage
 * counters, and gives the counters one shared all-zero default.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

using System;

using BinaryPrimitives = System.Buffers.Binary.BinaryPrimitives;

public record TriggerStaticConfig( 
    double AlarmThreshold_Mpss, double TrgThreshold_Mpss,
    double HoldThreshold_Mpss,  ushort TrgThresholdTime_Ms,
    ushort HoldTime_Ms,         double Lvl1Threshold_Mpss,
    double Lvl2Threshold_Mpss,  ushort Lvl2WindowTime_Ms);

public record LogMemoryInfo(LogMemory Memory, CFSMemoryInfo MemoryInfo);

public record StatisticCounters(
    uint DeployTime, uint BatteryTime, uint SleepTime, uint ServiceTime, uint RecCount)
{
    /// <summary>
    /// The zeroed instance is built on the first read of Default, and every later read returns that
    /// same object.
    /// </summary>
    private static Lazy<StatisticCounters> _Default = new(() => new StatisticCounters(0, 0, 0, 0, 0));
    public static StatisticCounters Default => _Default.Value;
}
