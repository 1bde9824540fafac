using OxyPlot;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{

    /// <summary>
    /// Mouse Manipulator for moving a rectangle annotations in a plot
    /// </summary>
    public class RectangleAnnotationMoveManipulator : MouseManipulator
    {

        /// <summary>
        /// Annotation being moved; its stroke is doubled while the drag runs and halved again when
        /// it completes.
        /// </summary>
        protected readonly RectangleAnnotation Rect;

        /// <summary>
        /// Last pointer position in data space. Each Delta moves the rectangle only by the offset
        /// since the previous event, so a drag is never applied twice.
        /// </summary>
        private DataPoint? dpLast;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleAnnotationMoveManipulator" /> class.
        /// </summary>
        public RectangleAnnotationMoveManipulator(RectangleAnnotation rect, IPlotView plotView) : base(plotView)
        {
            Rect = rect;
        }

        /// <summary>
        /// Called when the manipulation is started.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        public override void Started(OxyMouseEventArgs e)
        {
            // Thicker outline marks the rectangle as grabbed. Completed divides by the same
            // factor, so Started and Completed must stay paired or the thickness drifts.
            Rect.StrokeThickness *= 2;
            PlotView.InvalidatePlot(false);
            this.dpLast = Rect.InverseTransform(e.Position);
            base.Started(e);
        }

        /// <summary>
        /// Called when the manipulation is updated.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        public override void Delta(OxyMouseEventArgs e)
        {
            if (dpLast.HasValue)
            {
                DataPoint dpCur = Rect.InverseTransform(e.Position);
                // dpLast is set in Started, so a Delta before Started does nothing.
                double dx = dpCur.X - dpLast.Value.X;
                double dy = dpCur.Y - dpLast.Value.Y;
                dpLast = dpCur;
                // Example: pointer moves from (2.0, 5.0) to (2.5, 4.0) in data units, giving
                // Reposition(0.5, -1.0).
                Rect.Reposition(dx, dy);
                PlotView.InvalidatePlot(false);
                base.Delta(e);
            }
        }

        /// <summary>
        /// Called when the manipulation is complete.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        public override void Completed(OxyMouseEventArgs e)
        {
            Rect.StrokeThickness /= 2;
            PlotView.InvalidatePlot(false);
            base.Completed(e);
        }
    }
}
