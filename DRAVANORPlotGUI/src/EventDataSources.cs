using OxyPlot;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Base class for data sources for event points.
    /// </summary>
    public abstract class EventDataSourceBase : IDataPointProviderCollection, IReadOnlyCollection<EventDataPoint>
    {
        /// <summary>
        /// Abstract Property that process the points.
        /// Has to be implemented by subclasses
        /// </summary>
        public abstract EventDataPoint[] Points { get; }

        /// <summary>
        /// The default range that will be used, if no data is provided.
        /// </summary>
        public static readonly TimeSpan DefaultRadius = new(24, 0, 0);

        /// <returns>A timestamp that is <see cref="DefaultRadius"/> back from now.</returns>
        public static DateTime DefaultFirst => DateTime.Now.Subtract(DefaultRadius);
        /// <returns>A timestamp that is <see cref="DefaultRadius"/> forward from now.</returns>
        public static DateTime DefaultLast => DateTime.Now.Add(DefaultRadius);
        /// <returns>A value that will be used as legacy min, if no data is provided.</returns>
        public static double DefaultMin => 0;
        /// <returns>A value that will be used as legacy max, if no data is provided.</returns>
        public static double DefaultMax => 3;

        /// <summary>
        /// The first timestamp in the data.
        /// </summary>
        public DateTime First
        {
            get
            {
                // With no points, a window of one day on each side of the current time is
                // returned, and it is worked out anew on each read.
                if (Points.Length == 0)
                {
                    return DefaultFirst;
                }
                // First and Last take the first and last array elements, so points are expected to
                // be sorted by time.
                return Points[0].DateTime;
            }
        }
        /// <summary>
        /// The last timestamp in the data.
        /// </summary>
        public DateTime Last
        {
            get
            {
                if (Points.Length == 0)
                {
                    return DefaultLast;
                }
                return Points[^1].DateTime;
            }
        }
        /// <summary>
        /// The lowest <see cref="EventDataPoint.Value"/> in the data.
        /// </summary>
        public double Min
        {
            get
            {
                // The empty check comes before the cache because Points.Min throws on an empty
                // sequence.
                if (Points.Length == 0)
                {
                    return DefaultMin;
                }
                //ensures initiation, checked by compiler.
                if (min == null)
                {
                    // Computed once and cached until ResetData; changing Points any other way
                    // leaves a stale value.
                    FindMin();
                }
                return (double)min;
            }
        }
        /// <summary>
        /// Finds or resets <see cref="min" />.
        /// </summary>
        [MemberNotNull(nameof(min))]
        private void FindMin()
        {
            // The minimum is never above 0, e.g. values 2 and 5 give 0 and values -3 and 5 give
            // -3.
            min = Math.Min(0, Points.Min(point => point.Value));
        }
        /// <summary>
        /// The highest <see cref="EventDataPoint.Value"/> in the data.
        /// </summary>
        public double Max
        {
            get
            {
                if (Points.Length == 0)
                {
                    // With no points the y range is 0 to 3.
                    return DefaultMax;
                }
                //ensures initiation, checked by compiler.
                if (max == null)
                {
                    FindMax();
                }
                return (double)max;
            }
        }
        /// <summary>
        /// Finds or resets <see cref="max" />.
        /// </summary>
        [MemberNotNull(nameof(max))]
        private void FindMax()
        {
            // The maximum is never below 1, e.g. values 0.2 and 0.5 give 1 and values 0 and 4 give
            // 4.
            max = Math.Max(1, Points.Max(point => point.Value));
        }

        /// <summary>
        /// Optional plot title. Not intended for bar charts.
        /// </summary>
        public string? Title { get; }

        /// <summary>
        /// Creates a data source with a <see cref="Title"/> and allows only implicit intialization of data points.
        /// </summary>
        /// <param name="title">Optional title for the plot.</param>
        public EventDataSourceBase(string? title)
        {
            Title = title;
        }

        /// <summary>
        /// Smallest value in <see cref="EventDataPoint.Value" />.
        /// </summary>
        private double? min;
        /// <summary>
        /// Largest value in <see cref="EventDataPoint.Value" />.
        /// </summary>
        private double? max;

        /// <returns>The amount of stored points.</returns>
        public int Count => Points.Length;

        /// <param name="index">The position of the stored points.</param>
        /// <returns>The <see cref="EventDataPoint"/> on that position.</returns>
        public IDataPointProvider this[int index] => Points[index];

        /// <returns>An iterator for the stored points.</returns>
        public IEnumerator<EventDataPoint> GetEnumerator()
        {
            // The array is cast so the typed enumerator is returned; the array's own GetEnumerator
            // is not generic.
            return ((IEnumerable<EventDataPoint>)Points).GetEnumerator();
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <inheritdoc/>
        IEnumerator<IDataPointProvider> IEnumerable<IDataPointProvider>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Resets the min and max value so they are searched on next access.
        /// </summary>
        protected void ResetData()
        {
            // Min and Max are searched again on the next read; call this whenever the points
            // change.
            min = null;
            max = null;
        }
    }

    /// <summary>
    /// Source of event points given at instantiation. Unchangeable.
    /// </summary>
    public class EventDataSource : EventDataSourceBase
    {
        /// <summary>
        /// This property has to be processed in this class.
        /// It is the only difference to abstract or mutable source.
        /// </summary>
        public override EventDataPoint[] Points => EventPoints;

        /// <summary>
        /// Points stored as <see cref="EventDataPoint"/>.
        /// </summary>
        public EventDataPoint[] EventPoints { get; private set; }

        /// <summary>
        /// The point at the <paramref name="i"/>th index.
        /// </summary>
        /// <param name="i">The index of the point.</param>
        /// <returns>The <see cref="EventDataPoint"/> at index <paramref name="i"/>.</returns>
        public EventDataPoint this[int i]
        {
            // This hides the base indexer, which returns IDataPointProvider, so callers get the
            // EventDataPoint type directly.
            get { return Points[i]; }
        }

        /// <summary>
        /// Creates a data source with a <see cref="Title"/> and instantiates <see cref="Points"/> with <paramref name="points"/>.
        /// </summary>
        /// <param name="title">Optional title for the plot.</param>
        /// <param name="points">The points stored here.</param>
        public EventDataSource(string? title, EventDataPoint[] points) : base(title)
        {
            EventPoints = points;
        }

        /// <summary>
        /// Creates a data source with a <see cref="Title"/> and instantiates <see cref="Points"/> as an empty array.
        /// </summary>
        /// <param name="title">Optional title for the plot.</param>
        public EventDataSource(string? title) : base(title)
        {
            EventPoints = Array.Empty<EventDataPoint>();
        }

        /// <summary>
        /// Sets the <see cref="Points"/> to this new collection.
        /// </summary>
        /// <param name="points">The replacement for <see cref="Points"/>.</param>
        public void SetData(EventDataPoint[] points)
        {
            // The cache is cleared before the swap, so the next Min or Max uses the new points.
            ResetData();
            EventPoints = points;
        }
    }

    /// <summary>
    /// An abstract event data source that holds <see cref="EventColorDataPoint"/>.
    /// </summary>
    public abstract class ColorEventDataSourceBase : EventDataSourceBase
    {
        /// <summary>
        /// Creates a new immutable source of points, that holds colors as well.
        /// </summary>
        /// <param name="title">A title that is appended before the legends labels in this manner "<paramref name="title"/>: <see cref="EventDataPoint.Value"/>".</param>
        /// <param name="points">The points themselves represented as a collection of <see cref="EventColorDataPoint"/>.</param>
        public ColorEventDataSourceBase(string? title, EventColorDataPoint[] points) : base(title)
        {
            // The array is stored, not copied, so outside changes to its elements are seen but do
            // not clear the cached Min or Max.
            ColorPoints = points;
        }

        /// <summary>
        /// Creates a new immutable source of points, that holds colors as well. Initializes the point collection with an empty array.
        /// </summary>
        /// <param name="title">A title that is appended before the legends labels in this manner "<paramref name="title"/>: <see cref="EventDataPoint.Value"/>".</param>
        public ColorEventDataSourceBase(string? title) : base(title)
        {
            ColorPoints = Array.Empty<EventColorDataPoint>();
        }

        /// <summary>
        /// Sets the <see cref="ColorPoints"/> to this new collection.
        /// </summary>
        /// <param name="points">The replacement for the <see cref="ColorPoints"/>.</param>
        public void SetData(EventColorDataPoint[] points)
        {
            ResetData();
            ColorPoints = points;
        }

        /// <inheritdoc/>
        public override EventDataPoint[] Points
        {
            get
            {
                // This works because arrays are covariant, but writing a plain EventDataPoint into
                // the returned array throws ArrayTypeMismatchException.
                return ColorPoints;
            }
        }

        /// <summary>
        /// Directly accesseses the points and their colors.
        /// </summary>
        public EventColorDataPoint[] ColorPoints { get; private set; }

        /// <summary>
        /// Indexer for convenience.
        /// </summary>
        /// <param name="i">The position of the <see cref="EventColorDataPoint"/>.</param>
        /// <returns>The <see cref="EventColorDataPoint"/> on position <paramref name="i"/> in the collection.</returns>
        public EventColorDataPoint this[int i]
        {
            get { return ColorPoints[i]; }
        }
    }

    /// <summary>
    /// An immutable source of points and their colors.
    /// </summary>
    /// See <see cref="ColorEventDataSourceBase"/>
    public class ColorEventDataSource : ColorEventDataSourceBase
    {
        /// <summary>
        /// An collection of distinct colors.
        /// </summary>
        public EventColor[] Colors { get; }

        /// <summary>
        /// Creates a new ColorEvent data source which is immutable, even though the point collection may change.
        /// </summary>
        /// <param name="title">The title in the the legend.</param>
        /// <param name="points">The events represented by points</param>
        /// <param name="colors">Used for containing colors linked to the points above.</param>
        public ColorEventDataSource(string? title, EventColorDataPoint[] points, params EventColor[] colors) : base(title, points)
        {
            // The colours are not checked against the points or their ColorValue here.
            Colors = colors;
        }

        /// <summary>
        /// Creates a new ColorEvent data source which is immutable, even though the point collection may change.
        /// </summary>
        /// <param name="title">The title in the the legend.</param>
        /// <param name="points">The events represented by points</param>
        /// <param name="colors">Used for containing colors linked to the points above.</param>
        public ColorEventDataSource(string? title, EventColorDataPoint[] points, IEnumerable<EventColor> colors) : this(title, points, colors.ToArray())
        {
        }
    }
}
