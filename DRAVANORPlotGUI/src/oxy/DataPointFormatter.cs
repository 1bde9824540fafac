/*
 * Formats a DataPoint as text through a line series' axes; the interface's default methods split
 * the point and pass X and Y to the class's axis-based string methods.
 */
using OxyPlot.Series;

namespace DRAVANOR.Plot.GUI.oxy
{
    public interface IDataPointFormatter : IXYAxisFormatter
    {
        string ToString(OxyPlot.DataPoint dp)
        {
            return XToString(dp) + ", " + YToString(dp);
        }

        string YToString(OxyPlot.DataPoint dp)
        {
            return YToString(dp.Y);
        }

        string XToString(OxyPlot.DataPoint dp)
        {
            return XToString(dp.X);
        }
    }

    public class LineSeriesDataPointFormatter : IDataPointFormatter
    {
        private readonly LineSeries Series;
        /// <summary>
        /// Axes are read from the series on every call, so formatting follows whichever axes it
        /// currently has.
        /// </summary>
        OxyPlot.Axes.Axis X => Series.XAxis;
        OxyPlot.Axes.Axis Y => Series.YAxis;

        public string XToString(double val) => X.FormatValue(val);
        public string YToString(double val) => Y.FormatValue(val);
            

        public LineSeriesDataPointFormatter(LineSeries series)
        {
            this.Series = series;
        }

    }
}
