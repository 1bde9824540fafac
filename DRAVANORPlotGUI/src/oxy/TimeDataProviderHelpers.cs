using System.IO;
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// ITimeDataSource Helpers
    /// </summary>
    public static class TimeDataProviderHelpers
    {
        /// <summary>
        /// Create Report from DataSource
        /// </summary>
        /// <param name="tds">Time Data Source</param>
        /// <param name="wr">Report Writer</param>
        public static void ToReport(this ITimeDataSource tds, StreamWriter wr)
        {
            // One line per point: the plot point, then tick and value.
            foreach (TimeDataPoint point in tds)
            {
                point.GetDataPoint().ToReport(wr);
                wr.WriteLine($"{point.Tick}:{point.Value}");
            }
        }

        /// <summary>
        /// Convert Tick to Double X value
        /// </summary>
        /// <param name="point">TimeDataPoint to convert</param>
        /// <returns>Converted Time value</returns>
        public static double GetTime(this TimeDataPoint point) => point.TimeSource.GetXTimeValue(point.Tick);
    }
}
