/*
 * Reports the average of each measured series between the two cursors of a pair, along with their
 * X distance, as the "Avg" kind of measure pair.
 */
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    public class AverageMeasureCursorPair : MeasureCursorPair
    {
        public AverageMeasureCursorPair(IPlotAnnotationCleanUpProxy proxy, LineSeries[] series, string title) : base(proxy, series, title, "Avg") { }

        protected override void Update(MeasureCursor a, MeasureCursor b)
        {
            XValue = b.Location - a.Location;
            for (uint i = 0; i < Series.Length; i++)
            {
                // The average comes from the series' GetYDataAMV, fed with the two points each
                // cursor last sampled on that same series index.
                YValues[i] = Series[i].GetYDataAMV(a.DataPoints[i], b.DataPoints[i]);
            }
        }
    }
}
