using OxyPlot;
using OxyPlot.Axes;
using System;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Represents an event around a point in time.
    /// </summary>
    public class EventDataPoint : IDataPointProvider
    {
        /// <summary>
        /// Represents the fitting point in time.
        /// </summary>
        public DateTime DateTime { get; }
        /// <summary>
        /// Optional message of the event.
        /// </summary>
        public string? Message { get; init; }
        /// <summary>
        /// The y value of this event.
        /// </summary>
        public double Value { get; init; } = 1;

        /// <summary>
        /// Creates a new point representing an event.
        /// </summary>
        /// <param name="dateTime">The point in time this event happened.</param>
        public EventDataPoint(DateTime dateTime)
        {
            // Only the time is required; Message defaults to null and Value to 1 unless they are
            // set in an initializer.
            DateTime = dateTime;
        }

        ///<inheritdoc/>
        public DataPoint GetDataPoint()
        {
            return new DataPoint(DateTimeAxis.ToDouble(DateTime), Value);
        }
    }

    /// <summary>
    /// Represents an <see cref="EventDataPoint"/> that associates a color to said event.
    /// </summary>
    public class EventColorDataPoint : EventDataPoint
    {
        /// <summary>
        /// The value associated with the color.
        /// </summary>
        public double ColorValue { get; }

        /// <summary>
        /// Creates a new point representing an event with an associated color.
        /// </summary>
        /// <param name="dateTime">The point in time this event happened.</param>
        /// <param name="colorValue">The value of the color this event should be represented with</param>
        public EventColorDataPoint(DateTime dateTime, double colorValue) : base(dateTime)
        {
            // This value only selects a colour for the point; it does not change the y position
            // set by Value.
            ColorValue = colorValue;
        }
    }
}
