using System;
using OxyPlot;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Based on the MouseManipulator, to move a cursor
    /// </summary>
    public class CursorMoveManipulator : LineAnnotationMoveManipulator
    {
        private readonly ISingleCursor Cursor;

        private CursorValueAnnotation ValAnn;

        /// <summary>
        /// Creates a new cursor move manipulator
        /// Does not delete the annotations
        /// </summary>
        /// <param name="cursor">The cursor to base this manipulator on</param>
        /// <param name="plotView">The plot view to add the cursor values to</param>
        public CursorMoveManipulator(ISingleCursor cursor, IPlotView plotView) : base(CreateMoveAnnotation(cursor),
            plotView)
        {
            if (!cursor.IsAdded || !cursor.IsValid)
            {
                throw new Exception("Can't move cursor which was not added to a view");
            }

            // The copy is added to the model here, in the constructor, so it appears even before
            // the drag starts.
            base.PlotView.ActualModel.Annotations.Add(this.Line);
            this.Cursor = cursor;
            base.PlotView.ActualModel.InvalidatePlot(false);
        }

        /// <summary>
        /// Creates the annotation for the movement of the <paramref name="cursor"/>
        /// </summary>
        /// <param name="cursor">The cursor to base on</param>
        /// <returns>The annotation to use for the movement</returns>
        private static LineAnnotation CreateMoveAnnotation(ISingleCursor cursor)
        {
            if (!cursor.IsAdded || !cursor.IsValid)
            {
                throw new Exception("Can't move cursor which was not added to a view");
            }

            var newLine = new LineAnnotation()
            {
                Type = cursor.Line.Type,
                X = cursor.Location,
                Y = cursor.Location,
                Color = OxyColor.FromAColor(127, cursor.Line.Color),
                StrokeThickness = cursor.Line.StrokeThickness,
                LineStyle = cursor.Line.LineStyle,
                XAxisKey = cursor.Line.XAxisKey,
                YAxisKey = cursor.Line.YAxisKey,
                TextVerticalAlignment = VerticalAlignment.Top
            };
            return newLine;
        }

        private void Move(OxyMouseEventArgs e)
        {
            if (Cursor.Annotation != null)
            {
                // A horizontal cursor follows the dragged y; a vertical one follows x.
                if (Cursor.IsHorizontal)
                {
                    Cursor.Move(this.Line.Y);
                }
                else
                {
                    Cursor.Move(this.Line.X);
                }
            }

            if (ValAnn != null)
            {
                // The text follows the pointer's height, so it stays next to the mouse.
                ValAnn.CursorYposSP = e.Position.Y;
            }

            ValAnn?.Moved();
            base.PlotView.InvalidatePlot(false);
        }

        /// <summary>
        /// Factory function to create the value annotation for the moved cursor
        /// </summary>
        /// <returns>The cursor value annotation to use</returns>
        protected virtual CursorValueAnnotation CreateValueAnnotation()
        {
            return new CursorValueAnnotation(Cursor);
        }
        
        private string cursorTxt;
        /// <summary>
        /// Initializes the manipulator and add the annotations
        /// </summary>
        /// <param name="e"> Event arguments </param>
        public override void Started(OxyMouseEventArgs e)
        {
            if (!Cursor.IsValid)
            {
                return;
            }

            // The line's own label is kept and blanked while dragging, because the value text
            // takes its place; Completed restores it.
            cursorTxt = Cursor.Line.Text;
            Cursor.Line.Text = "";
            ValAnn = CreateValueAnnotation();
            base.PlotView.ActualModel.Annotations.Add(ValAnn);
            // The base call comes first so Move sees the copy already placed.
            base.Started(e);
            Move(e);
        }

        /// <summary>
        /// Continues moving the cursor
        /// </summary>
        /// <param name="e">Event arguments</param>
        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            Move(e);
        }

        /// <summary>
        /// Completes the move of the cursor and sets its new position
        /// </summary>
        /// <param name="e">Event arguments</param>
        public override void Completed(OxyMouseEventArgs e)
        {
            if (!Cursor.IsValid)
            {
                return;
            }

            Cursor.Line.Text = cursorTxt;
            // The copy is removed before and after the final move; if the cursor is invalid, the
            // return above leaves both annotations in place.
            base.PlotView.ActualModel.Annotations.Remove(Line);
            base.Completed(e);
            Move(e);
            base.PlotView.ActualModel.Annotations.Remove(Line);
            base.PlotView.ActualModel.Annotations.Remove(ValAnn);
            ValAnn = null;
            base.PlotView.ActualModel.InvalidatePlot(false);
        }
    }
}
