using System;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Time Source Adapter for <see cref="DateTimeOffsetAxis"/>
    /// </summary>
    public class SConverterDateTimeOffAxisSource : ITimeSource
    {
        private readonly DateTimeOffsetAxis Axis;
        private readonly ITimeSource SecondsTS;

        /// <summary>
        /// Start time of x-axis corresponding to 0 x-axis units
        /// </summary>
        public DateTime StartTime => Axis.DateTimeOffset;

        /// <summary>
        /// initialize an instance
        /// </summary>
        /// <param name="axis">axis DateTime</param>
        /// <param name="secondsTS">second value time source to transform</param>
        public SConverterDateTimeOffAxisSource(DateTimeOffsetAxis axis, ITimeSource secondsTS)
        {
            Axis = axis;
            SecondsTS = secondsTS;
        }

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick)
        {
            // Tick 10 maps to the axis offset plus ten seconds, given as a date double in days.
            return DateTimeAxis.ToDouble(StartTime.AddSeconds(SecondsTS.GetXTimeValue(Tick)));
        }

        /// <inheritdoc />
        public uint GetTickValue(double X)
        {
            // Millisecond rounding makes the round trip through a date value lose anything finer.
            return SecondsTS.GetTickValue(DateTimeAxis.ToDateTime(X, TimeSpan.FromMilliseconds(1))
                .Subtract(StartTime).TotalSeconds);
        }

        /// <inheritdoc />
        public double GetTickDouble(double X)
        {
            return SecondsTS.GetTickDouble(DateTimeAxis.ToDateTime(X, TimeSpan.FromMilliseconds(1))
                .Subtract(StartTime).TotalSeconds);
        }

        /// <inheritdoc />
        public double FromSeconds(double seconds)
        {
            // A duration in days: 86400 seconds gives 1.0.
            return TimeSpan.FromSeconds(SecondsTS.FromSeconds(seconds)).TotalDays;
        }

        /// <inheritdoc />
        public double ToSeconds(double X)
        {
            var ts = TimeSpan.FromDays(X);
            return SecondsTS.ToSeconds(ts.TotalSeconds);
        }
    }

    /// <summary>
    /// Time Source Adapter for <see cref="TimeSpanAxis"/>
    /// </summary>
    public class SConverterTimeSpanAxisSource : ITimeSource
    {
        private readonly ITimeSource SecondsTS;

        /// <summary>
        /// initializes a new instance
        /// </summary>
        /// <param name="secondsTS">second value time source to transform</param>
        public SConverterTimeSpanAxisSource(ITimeSource secondsTS)
        {
            SecondsTS = secondsTS;
        }

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick)
        {
            return Axis.ToDouble(SecondsTS.GetXTimeValue(Tick));
        }

        /// <inheritdoc />
        public uint GetTickValue(double X)
        {
            return SecondsTS.GetTickValue(TimeSpanAxis.ToTimeSpan(X).TotalSeconds);
        }

        /// <inheritdoc />
        public double GetTickDouble(double X)
        {
            return SecondsTS.GetTickDouble(TimeSpanAxis.ToTimeSpan(X).TotalSeconds);
        }

        /// <inheritdoc />
        public double FromSeconds(double seconds)
        {
            return SecondsTS.FromSeconds(seconds);
        }

        /// <inheritdoc />
        public double ToSeconds(double X)
        {
            return SecondsTS.ToSeconds(X);
        }
    }
}
