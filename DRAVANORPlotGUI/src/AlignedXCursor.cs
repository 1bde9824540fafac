using OxyPlot;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// AnnotationHandler for a cursor following a LineSeries X-aligned.
    /// </summary>
    public class AlignedXCursor : Cursor
    {
        /// <summary>
        /// The data series the cursor follows.
        /// </summary>
        public readonly LineSeries Series;

        /// <summary>
        /// Creates a new AlignedXCursor with a compatible proxy to remove the annotation
        /// and a data series.
        /// </summary>
        /// <param name="proxy">the object to remove the annotation, usually a <see cref="Plot"/></param>
        /// <param name="series">the <code>LineSeries</code> the cursor follows</param>
        /// <param name="title">custom title field, if you want to tag the cursor on the plot.</param>
        public AlignedXCursor(IPlotAnnotationCleanUpProxy proxy, LineSeries series, string? title = null)
            : base(proxy, title, false)
        {
            // The series is kept only for snapping; the cursor does not watch it for changes.
            this.Series = series;
        }

        ///<inheritdoc/>
        public override void Move(double location)
        {
            if (!IsValid)
            {
                return;
            }

            // The requested location is replaced by the x of a point of the series, so the cursor
            // always sits on a data point; on an empty series it stays where requested.
            DataPoint p = Series.GetNextXAlignedPoint(location);

            if (p.IsDefined())
            {
                location = p.X;
            }

            // Only the snapped x reaches the base cursor.
            base.Move(location);
        }
    }
}
