/*
 * Holds a titled set of event points together with an ordered array of colour ranges. Every
 * constructor ends in one of the two array-taking constructors. These pass the title, and the
 * points if given, to the base and store the ranges as they are.
 */
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.Plot.GUI
{
    public class ColorRangeEventDataSource : ColorEventDataSourceBase
    {
        public EventColorRange[] Colors { get; }

        /// <summary>
        /// The enumerable overloads turn the ranges into an array once. The stored Colors array can
        /// then be read repeatedly without enumerating the source again.
        /// </summary>
        public ColorRangeEventDataSource(string title, EventColorDataPoint[] points, IEnumerable<EventColorRange> colors)
            : this(title, points, colors.ToArray())
        { }

        public ColorRangeEventDataSource(string title, EventColorDataPoint[] points, params EventColorRange[] colors)
            : base(title, points)
        {
            Colors = colors;
        }

        public ColorRangeEventDataSource(string title, IEnumerable<EventColorRange> colors) : this(title, colors.ToArray())
        { }
        public ColorRangeEventDataSource(string title, params EventColorRange[] colors) : base(title)
        {
            Colors = colors;
        }
    }
}
