using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Extends <see cref="ITimeRangeProvider"/> to support zooming into selected timestamp ranges.
    /// Provides methods to query the current zoomed time interval.
    /// </summary>
    public interface IZoomedTimeRangeProvider : ITimeRangeProvider, ITimeSource
    {
        /// <summary>
        /// Returns the currently zoomed time range as a tuple of start and end timestamps.
        /// </summary>
        /// <returns>
        /// A tuple containing:
        /// <list type="bullet">
        ///   <item><description><c>Item1</c>: the start of the currently zoomed time interval.</description></item>
        ///   <item><description><c>Item2</c>: the end of the currently zoomed time interval.</description></item>
        /// </list>
        /// </returns>
        (double, double) GetZoomedTimeRange();
    }
}
