/*
 * Reports, for each measured series, the change in Y between the two cursors of a pair, along with
 * their X distance, as the "Delta" kind of measure pair.
 */
using OxyPlot;
using OxyPlot.Series;

namespace DRAVANOR.Plot.GUI
{
    public class DeltaMeasureCursorPair : MeasureCursorPair
    {
        public DeltaMeasureCursorPair(IPlotAnnotationCleanUpProxy proxy, LineSeries[] series, string title): base(proxy, series, title, "Delta") { }

        protected override void Update(MeasureCursor a, MeasureCursor b)
        {
            XValue = b.Location - a.Location;
            for (uint i = 0; i < Series.Length; i++) 
            {
                // For example, if cursor a sampled y=2 and cursor b sampled y=7, the value is 5.
                // The sign follows b minus a.
                YValues[i] = b.DataPoints[i].Y - a.DataPoints[i].Y;
            }
        }
    }
}
