/*
 * Shows the plot's tracker for the series point nearest the mouse while hovering, and hides it
 * when the hover ends. Each Delta hit-tests around the mouse, takes the first hit that is a series
 * and asks it for its nearest point without interpolation.
 */
using System.Linq;
using OxyPlot;
using OxyPlot.Series;

namespace DRAVANOR.Plot.GUI.oxy
{
    public class HoverTrackerManipulator : MouseManipulator
    {
        private PlotModel PlotModel => PlotView.ActualModel;


        public HoverTrackerManipulator(IPlotView plotView) : base(plotView)
        {
        }

        private TrackerHitResult Track(OxyMouseEventArgs e)
        {
            // The 5 is the hit-test tolerance around the mouse; the filter skips hits on elements
            // that are not series, such as annotations.
            var ht = PlotModel.HitTest(new HitTestArguments(e.Position, 5))
                .FirstOrDefault(ht => ht.Element is Series);
            if (ht == null)
            {
                return null;
            }

            if (ht.Element is not Series s)
            {
                return null;
            }

            var result = s.GetNearestPoint(e.Position, false);
            if (result == null)
            {
                return null;
            }

            return result;
        }

        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            e.Handled = true;
            var result = Track(e);
            if (result != null)
            {
                PlotModel.PlotView.ShowTracker(result);
            }
        }

        public override void Completed(OxyMouseEventArgs e)
        {
            base.PlotView.HideTracker();
            base.Completed(e);
            e.Handled = true;
        }
    }
}
