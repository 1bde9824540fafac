using OxyPlot.Series;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Interface for formmating scatter points into a string
    /// </summary>
    public interface IScatterPointFormatter : IXYAxisFormatter
    {
        /// <summary>
        /// Formats the <paramref name="sp"/> into a string
        /// </summary>
        /// <param name="sp">The scatter point to format</param>
        string ToString(ScatterPoint sp)
        {
            return XToString(sp) + ", " + YToString(sp);
        }

        /// <summary>
        /// Formats the y value of the <paramref name="sp"/> into a string
        /// </summary>
        /// <param name="sp">The scatter point to format</param>
        string YToString(ScatterPoint sp)
        {
            return YToString(sp.Y);
        }

        /// <summary>
        /// Formats the x value of the <paramref name="sp"/> into a string
        /// </summary>
        /// <param name="sp">The scatter point to format</param>
        string XToString(ScatterPoint sp)
        {
            return XToString(sp.X);
        }
    }

    /// <summary>
    /// Implementation of <see cref="IScatterPointFormatter"/> for the <see cref="ScatterSeries"/>
    /// </summary>
    public class ScatterSeriesDataPointFormatter : IScatterPointFormatter
    {
        /// <summary>
        /// Held rather than its axes, because a series' XAxis and YAxis are only resolved once it
        /// is part of a plot model.
        /// </summary>
        private readonly ScatterSeries Series;
        OxyPlot.Axes.Axis X => Series.XAxis;
        OxyPlot.Axes.Axis Y => Series.YAxis;

        /// <inheritdoc />
        public string XToString(double val) => X.FormatValue(val);
        /// <inheritdoc />
        public string YToString(double val) => Y.FormatValue(val);

        /// <summary>
        /// Creates a new instance of <see cref="ScatterSeriesDataPointFormatter"/>
        /// </summary>
        /// <param name="series">The series to format the data points of</param>
        public ScatterSeriesDataPointFormatter(ScatterSeries series)
        {
            this.Series = series;
        }
    }
}
