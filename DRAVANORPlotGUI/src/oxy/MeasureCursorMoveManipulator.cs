namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Mouse based cusor annotation for the measurement cursor <see cref="MeasureCursor"/>
    /// </summary>
    public class MeasureCursorMoveManipulator : CursorMoveManipulator
    {
        private readonly MeasureCursor MeasCursor;

        public MeasureCursorMoveManipulator(MeasureCursor cursor, OxyPlot.IPlotView plotView) : base(cursor, plotView)
        {
            this.MeasCursor = cursor;
        }

        protected override CursorValueAnnotation CreateValueAnnotation()
        {
            return new MeasureCursorValueAnnotation(MeasCursor);
        }
    }
}
