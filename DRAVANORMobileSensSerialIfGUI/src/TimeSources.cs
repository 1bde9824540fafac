/*
 * Converts between plot X-axis values and record ticks when recorded data is plotted.
 * RecordTickToSTimeSource maps linearly using TickFactor and TickOffset. RecordTimeSource owns one
 * of these, wraps it in a PlotAxisTimeSource bound to a plot view model and forwards the
 * ITimeSource calls to it. It reports the time range from tick 0 up to a count given through
 * SetCount.
 */
namespace DRAVANOR.MobileSens.SerialIf.GUI;

using System;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

/// <summary>
/// oxyplot time definitions and helper classes
/// </summary>
public class RecordTickToSTimeSource : ITimeSource
{
    /// <summary>
    /// This is <c>plot_tick</c> value corresponding to time <c>0</c> on the time axis.
    /// </summary>
    public int TickOffset { get; set; } = 0;
    public uint GetTickValue(double X) => (uint)GetTickDouble(X);

    /// <summary>
    /// Inverts GetXTimeValue. With factor 0.01 and offset 100, X = 5.0 gives 5 / 0.01 - 100 = 400.
    /// </summary>
    public double GetTickDouble(double X) => (X / TickFactor) - TickOffset;


    /// <summary>
    /// Adds in long, so a negative offset gives a negative time instead of wrapping. Tick 400 with
    /// offset 100 and factor 0.01 gives 5.0.
    /// </summary>
    public double GetXTimeValue(uint Tick) => (double)((long)Tick + TickOffset) * TickFactor;

    public double FromSeconds(double seconds) => seconds;

    public double ToSeconds(double X) => X;

    public double TickFactor { get; set; } = 1.0;
}
public class RecordTimeSource : ITimeRangeProvider, ITimeSource
{
    public DateTime StartTime { get; set; } = DateTime.Now;

    private readonly PlotAxisTimeSource AxisTs;
    private readonly RecordTickToSTimeSource recTickTs;

    /// <summary>
    /// Zero until SetCount is called, which makes GetTimeRange() and GetMaxTime start and end at
    /// the same tick.
    /// </summary>
    private uint Count;
    public void SetCount(uint count)
    {
        this.Count = count;
    }

    /// <summary>
    /// Writes go to the RecordTickToSTimeSource that AxisTs also holds, so they change later
    /// conversions.
    /// </summary>
    public int Offset { get => recTickTs.TickOffset; set => recTickTs.TickOffset = value; }
    public double Factor => recTickTs.TickFactor;
    public double TickFactor { get => recTickTs.TickFactor; set => recTickTs.TickFactor = value; }

    public RecordTimeSource(TimePlotViewModel plotVM, double tickFactor)
    {
        recTickTs = new RecordTickToSTimeSource() { TickFactor = tickFactor };
        AxisTs = new PlotAxisTimeSource(plotVM, recTickTs);
    }

    public double GetXTimeValue(uint Tick)
    {
        return AxisTs.GetXTimeValue(Tick);
    }

    public (double min, double max) GetTimeRange(uint count)
    {
        return (GetXTimeValue(0), GetXTimeValue(count));
    }

    public uint GetTickValue(double X)
    {
        return AxisTs.GetTickValue(X);
    }

    public double GetTickDouble(double X)
    {
        return AxisTs.GetTickDouble(X);
    }

    public double FromSeconds(double seconds)
    {
        return AxisTs.FromSeconds(seconds);
    }

    public double ToSeconds(double X)
    {
        return AxisTs.ToSeconds(X);
    }

    public (double, double) GetTimeRange()
    {
        return GetTimeRange(Count);
    }

    public double GetMinTime() => this.GetXTimeValue(0);

    public double GetMaxTime() => this.GetXTimeValue(Count);
}
