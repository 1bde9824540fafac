using System;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Displays the value of a cursor next to the cursor
    /// </summary>
    public class CursorValueAnnotation : TextAnnotation
    {
        /// <summary>
        /// The displayed cursor
        /// </summary>
        protected readonly ISingleCursor Cursor;
        
        /// <summary>
        /// Creates an instance based off the given <paramref name="cursor"/>
        /// </summary>
        /// <param name="cursor">The cursor to base on</param>
        /// <exception cref="Exception">If the cursor is not added to a view</exception>
        public CursorValueAnnotation(ISingleCursor cursor)
        {
            // Line is needed at once, because both the position and the axis keys come from it.
            if (cursor.Line == null)
            {
                throw new Exception("Can't move cursor which was not added to a view");
            }

            Cursor = cursor;
            this.TextPosition = GetValPosition();
            this.XAxisKey = Cursor.Line.XAxisKey;
            this.YAxisKey = Cursor.Line.YAxisKey;
            this.TextHorizontalAlignment = HorizontalAlignment.Left;
            this.TextVerticalAlignment = VerticalAlignment.Top;
            this.Background = OxyColors.White;
            Text = GetValText();
        }

        /// <summary>
        /// The Y screen coordinate to position the value annotation at
        /// </summary>
        public double? CursorYposSP { get; set; }

        /// <summary>
        /// Updates the cursor value annotation based on the underlying cursor
        /// </summary>
        protected void UpdateValAnn()
        {
            this.TextPosition = GetValPosition();
            this.Text = GetValText();
        }
        
        private DataPoint GetValPosition()
        {
            // The axes are only resolved once the line is in a plot that has been rendered, so
            // this throws before that.
            if (Cursor?.Line?.XAxis == null || Cursor?.Line?.YAxis == null)
            {
                throw new Exception("Can't move cursor which was not added to a view");
            }

            var xa = Cursor.Line.XAxis;
            // Moved 2% of the visible x span to the right of the line, e.g. 0.2 on a span of 10.
            var xMoveOff = (xa.ActualMaximum - xa.ActualMinimum) * 0.02;
            //A little beside the Cursor line

            var valueAxis = Cursor.Line.YAxis;
            // Follows the mouse y (a screen coordinate) while dragging; otherwise it sits 1% below
            // the top of the visible range.
            var YPos = CursorYposSP.HasValue
                ? valueAxis.InverseTransform(CursorYposSP.Value)
                : valueAxis.ActualMaximum - (valueAxis.ActualMaximum - valueAxis.ActualMinimum) * 0.01;
            //At the top

            return new DataPoint(Cursor.Location + xMoveOff, YPos);
        }

        /// <summary>
        /// Gets the text to display under the cursor annotation
        /// </summary>
        /// <returns></returns>
        protected virtual string GetValText()
        {
            return Cursor.GetLocationText();
        }

        /// <summary>
        /// Function to be called when the associated cursor is Moved
        /// </summary>
        public void Moved()
        {
            UpdateValAnn();
        }
    }
}
