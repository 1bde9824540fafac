/*
 * Supplies the time axis for one log record: the converted timestamp of each entry, indexed by
 * sample position. Data points store that position as a tick, and the provider maps ticks to times
 * and back by array lookup. Times are already in the axis's own unit, so conversion to and from
 * seconds changes nothing. The helper class computes sample spacing and builds the data arrays
 * that pair each value with its tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace MobileSensIf.gui
{
    internal static class LogTimeProviderHelper
    {
        public static double[] GetDeltas(this double[] values)
        {
            // Needs at least one value, which GetSampleTime ensures; for example, [0, 2, 3] gives
            // [2, 1].
            double[] ret = new double[values.Length - 1];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = values[i + 1] - values[i];
            }

            return ret;
        }

        public static double GetSampleTime(this double[] values)
        {
            if (values.Length <= 1)
            {
                return double.NaN;
            }

            // The sample time is the smallest gap between consecutive timestamps, so [0, 2, 3]
            // gives 1.
            return values.GetDeltas().Min();
        }

        public static double GetTimeDiff(this TimeDataPoint point, TimeDataPoint other)
        {
            return point.GetTime() - other.GetTime();
        }

        private static TimeDataArray ToTdA(this List<TimeDataPoint> points, LogTimeProvider time)
        {
            TimeDataArray tdA = new TimeDataArray(time);
            tdA.Set(points.ToArray());
            return tdA;
        }

        public static TimeDataArray GetEntries(LogTimeProvider time, double[] values)
        {
            List<TimeDataPoint> entries = new List<TimeDataPoint>();

            // The loop index becomes each point's tick, so a point's tick equals the position of
            // its time in the provider's Values.
            for (uint i = 0; i < values.Length; i++)
            {
                TimeDataPoint point = new TimeDataPoint(i, values[i], time);
                entries.Add(point);
            }

            return entries.ToTdA(time);
        }
    }

    public class LogTimeProvider : ITimeRangeProvider, ITimeSource
    {
        private readonly LogHeaderTimestamp Header;

        private double[] Values;

        public LogTimeProvider(LogHeaderTimestamp header, double[] values)
        {
            Header = header;
            Values = values;
            this.SampleTime = values.GetSampleTime();
        }

        internal static double[] GetTimestampEntries(LogHeaderTimestamp header, LogEntry[] entries)
        {
            return entries.Select(ent => ent.Values[0].ToDouble(header)).ToArray();
        }

        public double FromSeconds(double seconds)
        {
            return seconds;
        }

        public double GetMaxTime()
        {
            // The first and last entries are the true extremes only when the timestamps are in
            // ascending order.
            return Values[^1];
        }

        public double GetMinTime()
        {
            return Values[0];
        }

        public double GetTickDouble(double X)
        {
            // The lookup needs an exact match of X. A time not in Values gives -1, which
            // GetTickValue turns into uint.MaxValue.
            return Array.IndexOf(Values, X);
        }

        public uint GetTickValue(double X)
        {
            return (uint)Array.IndexOf(Values, X);
        }

        public (double, double) GetTimeRange()
        {
            return (GetMinTime(), GetMaxTime());
        }

        public double GetXTimeValue(uint Tick)
        {
            // Tick must be a valid index into Values, and any other tick throws.
            return Values[Tick];
        }

        public double SampleTime { get; }

        public double ToSeconds(double X)
        {
            return X;
        }
    }
}
