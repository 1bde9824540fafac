using System;

using OxyPlot;
using OxyPlot.Series;


namespace DRAVANOR.Plot.GUI.oxy
{

    /// <summary>
    /// Select a Tracker Element from a PLot Model
    /// </summary>
    public class TrackerSelectManipulator : MouseManipulator, IDisposable
    {
        /// <summary>
        /// Called once per completed manipulation, with the hit or with null when nothing was near.
        /// </summary>
        private readonly TrackerSelectComplete Finished;
        /// <summary>
        /// Search distance in screen units passed to GetSeriesFromPoint; it defaults to 100.
        /// </summary>
        private readonly double Limit;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="plotView">Plot View</param>
        /// <param name="finished">Finish Callback</param>
        /// <param name="limit">Limit to search for a Tracher / Point of Interest</param>
        public TrackerSelectManipulator(IPlotView plotView, TrackerSelectComplete finished, double limit = 100) : base(plotView)
        {
            Finished = finished;
            Limit = limit;
        }

        /// <summary>
        /// Plot Model
        /// </summary>
        public PlotModel PlotModel => PlotView.ActualModel;

        #region Track (Find near Point of interest)

        /// <summary>
        /// Finds the nearest point on the series closest to the pointer. Returns null when no
        /// series is within Limit or the pointer is outside the plot area.
        /// </summary>
        private TrackerHitResult Track(OxyMouseEventArgs e)
        {
            // Marked handled even when nothing is found, so other bindings do not react to the
            // same event.
            e.Handled = true;
            Series? s = PlotModel?.GetSeriesFromPoint(e.Position, Limit);
            if (s == null || PlotModel == null || !PlotModel.PlotArea.Contains(e.Position))
            {
                return null;
            }
            else
            {
                base.Delta(e);
                // The false argument takes the nearest actual data point rather than interpolating
                // between points.
                TrackerHitResult h = s.GetNearestPoint(e.Position, false);
                return h;
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Mouse Manipulation completed
        /// </summary>
        /// <param name="e">Mouse Event</param>
        public override void Completed(OxyMouseEventArgs e)
        {
            base.Completed(e);
            TrackerHitResult h = Track(e);
            // The tracker shown during Delta is always hidden before the callback runs, whether or
            // not a hit was found.
            PlotView.HideTracker();
            if (h == null)
            {
                Finished(null);
            }
            else
            {
                Finished(h);
            }
        }

        /// <summary>
        /// Mouse position changed
        /// </summary>
        /// <param name="e">Mouse Event</param>
        public override void Delta(OxyMouseEventArgs e)
        {
            // Every pointer move re-tracks, so the tracker follows the nearest point or disappears
            // outside Limit.
            base.Delta(e);
            TrackerHitResult h = Track(e);
            if (h == null)
            {
                PlotView.HideTracker();
            }
            else
            {
                PlotView.ShowTracker(h);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {

        }

        #endregion
    }
}
