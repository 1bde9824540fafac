/*
 * Converts event points into OxyPlot scatter points and rectangles, and builds colour palettes and
 * range colour axes from a data source's colours. The object overloads let these converters serve
 * as series Mapping delegates: each one casts its item and passes it to the typed overload. Sort
 * orders a point array by time in place.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using DRAVANOR.Plot.GUI.oxy;
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.Plot.GUI
{
    public static class EventDataSourceHelpers
    {
        public static ScatterPoint MapScatterColor(object obj)
        {
            // A wrong item type makes this cast throw an InvalidCastException.
            EventColorDataPoint dp = (EventColorDataPoint)obj;
            return MapScatterColor(dp);
        }
        public static ScatterPoint MapScatterColor(EventColorDataPoint dp)
        {
            // A NaN size leaves the size to the series. The colour value becomes the point's value
            // for the colour axis.
            return new ScatterPoint(DateTimeAxis.ToDouble(dp.DateTime), dp.Value, double.NaN, dp.ColorValue);
        }
        public static ScatterPoint MapScatter(object obj)
        {
            EventDataPoint dp = (EventDataPoint)obj;
            return MapScatter(dp);
        }
        public static ScatterPoint MapScatter(EventDataPoint dp)
        {
            // Both the size and the colour value are NaN, so the series falls back to its own size
            // and colour.
            return new ScatterPoint(DateTimeAxis.ToDouble(dp.DateTime), dp.Value, double.NaN, double.NaN);
        }
        public static RectangleItem MapRect(object obj)
        {
            EventColorDataPoint dp = (EventColorDataPoint)obj;
            return MapRect(dp);
        }
        public static RectangleItem MapRect(EventColorDataPoint dp)
        {
            double x = DateTimeAxis.ToDouble(dp.DateTime);
            // The rectangle extends half of MinuteDays on each side of the point's time.
            // Vertically it spans from 0 up to the point's value.
            double min = DateTimeAxisHelpers.MinuteDays / 2;
            return new RectangleItem(x - min, x + min, 0, dp.Value, dp.ColorValue);
        }
        public static OxyPalette CreatePallette(this ColorEventDataSource ds)
        {
            // Palette entries follow the order of the data source's colours.
            return new OxyPalette(ds.Colors.Select(color => color.Color.ToOxyColor()));
        }
        public static void AddColors(this RangeColorAxis axis, ColorRangeEventDataSource ds)
        {
            AddColors(axis, ds.Colors);
        }
        public static void AddColors(this RangeColorAxis axis, IEnumerable<EventColorRange> colors)
        {
            // Each band starts where the previous one ended, and the first starts at 0. For
            // example, Upper values 10 and 25 give the bands [0,10] and [10,25].
            double last = 0;
            foreach (var color in colors)
            {
                axis.AddColor(color, last);
                last = color.Upper;
            }

            // An empty range list leaves the axis' low and high colours as they are; the axis
            // needs ascending Upper values to form gapless bands.
            if (colors.Any())
            {
                // Values outside all bands take the first or last range's colour.
                axis.LowColor = colors.First().Color.ToOxyColor();
                axis.HighColor = colors.Last().Color.ToOxyColor();
            }
        }
        public static void AddColor(this RangeColorAxis axis, EventColorRange color, double lower)
        {
            axis.AddRange(lower, color.Upper, color.Color.ToOxyColor());
        }
        public static void Sort(this EventDataPoint[] data)
        {
            // The sort is ascending by time. Array.Sort is not stable, so points with equal times
            // may change their relative order.
            System.Array.Sort(data, (a, b) => a.DateTime.CompareTo(b.DateTime));
        }
    }
}
