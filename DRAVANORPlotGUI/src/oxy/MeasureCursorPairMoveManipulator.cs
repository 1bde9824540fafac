/*
 * Lets the user drag a measure cursor pair through a half-transparent rectangle spanning its two
 * cursor locations. The constructor adds the rectangle to the model; after each base Started,
 * Delta and Completed call, Move pushes the rectangle's X edges into the pair and refreshes the
 * two value annotations made in Started. Completed removes all three annotations.
 */
using System;
using OxyPlot;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Manipulator of the measure cursor pair to move it based on mouse interaction
    /// </summary>
    public class MeasureCursorPairMoveManipulator : RectangleAnnotationMoveManipulator
    {
        private readonly MeasureCursorPair Cursor;

        private MeasureCursorValueAnnotation valAnnA;
        private MeasureCursorValueAnnotation valAnnB;

        /// <summary>
        /// Min and Max keep MinimumX below MaximumX whichever cursor lies left, e.g. A at 5 and B
        /// at 2 give a span from 2 to 5.
        /// </summary>
        private static RectangleAnnotation CreateMatchingAnn(MeasureCursorPair cursor)
        {
            if (!cursor.IsAdded)
            {
                throw new Exception("Can't move cursor which was not added to a view");
            }

            var newRect = new RectangleAnnotation()
            {
                MinimumX = Math.Min(cursor.CursorA.Location, cursor.CursorB.Location),
                MaximumX = Math.Max(cursor.CursorA.Location, cursor.CursorB.Location),
                Fill = OxyColor.FromAColor(127, cursor.Rectangle.Fill),
                XAxisKey = cursor.Rectangle.XAxisKey,
                YAxisKey = cursor.Rectangle.YAxisKey
            };
            return newRect;
        }

        public MeasureCursorPairMoveManipulator(MeasureCursorPair cursor, IPlotView plotView) : base(
            CreateMatchingAnn(cursor), plotView)
        {
            plotView.ActualModel.Annotations.Add(Rect);
            PlotView.InvalidatePlot(false);
            this.Cursor = cursor;
        }

        private void Move()
        {
            if (Cursor.Annotation != null)
            {
                // Horizontal pairs are left where they are; only vertical pairs are supported.
                if (Cursor.IsHorizontal)
                {
                    return;
                }

                // The rectangle's edges become the pair's new locations; the value annotations are
                // refreshed only after this so they show the moved positions.
                Cursor.Move(Rect.MinimumX, Rect.MaximumX);
                valAnnA?.Moved();
                valAnnB?.Moved();
                PlotView.InvalidatePlot(false);
            }
        }

        public override void Started(OxyMouseEventArgs e)
        {
            // A pair not in a view gets no value annotations; the fields stay null and Move's
            // null-conditional calls skip them.
            if (!Cursor.IsAdded)
            {
                return;
            }

            valAnnA = new MeasureCursorValueAnnotation(Cursor.CursorA);
            PlotView.ActualModel.Annotations.Add(valAnnA);

            valAnnB = new MeasureCursorValueAnnotation(Cursor.CursorB);
            PlotView.ActualModel.Annotations.Add(valAnnB);

            base.Started(e);
            Move();
        }

        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            Move();
        }

        public override void Completed(OxyMouseEventArgs e)
        {
            // Move runs once more before cleanup so the pair ends at the final position; nulling
            // the fields keeps a later Move away from removed annotations.
            base.Completed(e);
            Move();
            PlotView.ActualModel.Annotations.Remove(Rect);
            PlotView.ActualModel.Annotations.Remove(valAnnA);
            valAnnA = null;
            PlotView.ActualModel.Annotations.Remove(valAnnB);
            valAnnB = null;
            PlotView.ActualModel.InvalidatePlot(false);
        }
    }
}
