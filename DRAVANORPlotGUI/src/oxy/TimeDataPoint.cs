using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Time Data Point
    /// </summary>
    public class TimeDataPoint : IDataPointProvider
    {
        /// <summary>
        /// Time Tick Value
        /// </summary>
        public readonly uint Tick;

        /// <summary>
        /// Data Value
        /// </summary>
        public readonly double Value;

        /// <summary>
        /// Time Source / Tick Calculation
        /// </summary>
        public readonly ITimeSource TimeSource;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tick">Time Ticks</param>
        /// <param name="value">Data Value</param>
        /// <param name="timeSource">Time Source</param>
        public TimeDataPoint(uint tick, double value, ITimeSource timeSource){
            // The tick is stored raw; the axis value is worked out from TimeSource each time the
            // point is read.
            Tick = tick;
            Value = value;
            TimeSource = timeSource;
        }

        /// <summary>
        /// DataPoint X,Y Value Source
        /// </summary>
        /// <returns>Converted DataPoint</returns>
        public DataPoint GetDataPoint() =>
            new DataPoint(TimeSource.GetXTimeValue(Tick), Value);
    }
}
