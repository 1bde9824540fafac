/*
 * Drags a line annotation with the mouse; each Delta maps the screen position back to data
 * coordinates, writes them to the line and redraws without updating series data.
 */
using OxyPlot;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{
    public class LineAnnotationMoveManipulator : MouseManipulator
    {
        public readonly LineAnnotation Line;

        public LineAnnotationMoveManipulator(LineAnnotation line, IPlotView plotView)
            : base(plotView)
        {
            Line = line;
        }

        public override void Started(OxyMouseEventArgs e)
        {
            this.PlotView.InvalidatePlot(false);
            base.Started(e);
        }

        public override void Delta(OxyMouseEventArgs e)
        {
            // Both X and Y are set because the line's Type decides which one it is drawn at.
            var pos = Line.InverseTransform(e.Position);
            Line.X = pos.X;
            Line.Y = pos.Y;
            PlotView.InvalidatePlot(false);
            base.Delta(e);
        }

        public override void Completed(OxyMouseEventArgs e)
        {
            this.PlotView.InvalidatePlot(false);
            base.Completed(e);
        }
    }
}
