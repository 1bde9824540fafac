using System;
using System.Collections.Generic;
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Time Source Provider
    /// </summary>
    public interface ITimeSource
    {
        /// <summary>
        /// Calculate Time Tick Value from X (double) Time Axis value
        /// </summary>
        /// <param name="X">Time Axis value</param>
        /// <returns>Converted Time Tick</returns>
        public uint GetTickValue(double X);

        /// <summary>
        /// Calculate Time Tick Value from X (double) Time Axis value
        /// </summary>
        /// <param name="X">Time Axis value</param>
        /// <returns>Converted Time Tick</returns>
        public double GetTickDouble(double X);
        /// <summary>
        /// Calculate X (double) Time Axis value from Time Tick Value
        /// </summary>
        /// <param name="Tick">Time Tick</param>
        /// <returns>X Time Axis value</returns>
        public double GetXTimeValue(uint Tick);

        /// <summary>
        /// Multiplicator to convert double values into seconds
        /// </summary>
        /// <param name="seconds">Number of seconds</param>
        /// <returns>Value for the time axis</returns>
        public double FromSeconds(double seconds);

        /// <summary>
        /// Convert a time axis value into seconds
        /// </summary>
        /// <param name="X">Time Axis Value</param>
        /// <returns>Value in seconds</returns>
        public double ToSeconds(double X);
    }

    /// <summary>
    /// Time Data Source for a Plot
    /// </summary>
    public interface ITimeDataSource : IReadOnlyList<TimeDataPoint>
    {
        /// <summary>
        /// Time Source
        /// </summary>
        ITimeSource TimeSource { get; }
    }

    /// <summary>
    /// Modifyable Time Data List
    /// </summary>
    public interface ITimeDataList : IReadOnlyList<TimeDataPoint>, ITimeDataSource
    {
        /// <summary>
        /// Removes all points; the time source stays in place.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Time Range Provider
    /// </summary>
    public interface ITimeRangeProvider : ITimeSource
    {
        /// <summary>
        /// Time Range
        /// </summary>
        /// <returns>Time Range</returns>
        (double,double) GetTimeRange();

        /// <summary>
        /// Minimum Time
        /// </summary>
        /// <returns>Minimum</returns>
        double GetMinTime();

        /// <summary>
        /// Maximum Time
        /// </summary>
        /// <returns>Maximum</returns>
        double GetMaxTime();
    }
}
