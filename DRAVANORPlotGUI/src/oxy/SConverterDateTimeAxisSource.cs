using System;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Time Source Adapter for <see cref="DateTimeAxis"/>
    /// </summary>
    public class SConverterDateTimeAxisSource : ITimeSource
    {
        private readonly ITimeSource SecondsTS;

        /// <summary>
        /// Start time of <see cref="StartTime"/> corresponding to 0 x-axis units
        /// </summary>
        public DateTime StartTime { get; init; } = DateTime.Now;

        /// <summary>
        /// Initializes a new Instance
        /// </summary>
        /// <param name="secondsTS"> Second value time source to transform</param>
        public SConverterDateTimeAxisSource(ITimeSource secondsTS)
        {
            SecondsTS = secondsTS;
        }

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick)
        {
            // Example: with a seconds source, tick 60 becomes StartTime plus one minute, turned
            // into days.
            return DateTimeAxis.ToDouble(StartTime.AddSeconds(SecondsTS.GetXTimeValue(Tick)));
        }

        /// <inheritdoc />
        public uint GetTickValue(double X)
        {
            // Converting back rounds to one millisecond before the seconds since StartTime are
            // taken.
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
            // Converts a length, not an instant: 3600 seconds gives 1/24 days, with no StartTime
            // added.
            return TimeSpan.FromSeconds(SecondsTS.FromSeconds(seconds)).TotalDays;
        }

        /// <inheritdoc />
        public double ToSeconds(double X)
        {
            var ts = TimeSpan.FromDays(X);
            return SecondsTS.ToSeconds(ts.TotalSeconds);
        }
    }
}
