using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Interface for formatting the x and y axis of a plot.
    /// </summary>
    public interface IXYAxisFormatter
    {
        /// <summary>
        /// Converts the y-axis value to a string representation.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The string representation.</returns>
        public string YToString(double val);

        /// <summary>
        /// Converts the x-axis value to a string representation.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The string representation.</returns>
        public string XToString(double val);
    }
}
