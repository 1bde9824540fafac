namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// ViewModel for the <code>AlignedXCursor</code>(an x-series aligned cursor).
    /// </summary>
    public class AlignedXCursorViewModel : CursorViewModel
    {
        /// <summary>
        /// ViewModel of the Series followed by <code>Cursor<code/>
        /// </summary>
        public LineSeriesViewModel Series { get; }

        /// <summary>
        /// The <code>AlignedXCursor</code> represented by this ViewModel.
        /// </summary>
        public AlignedXCursor Cursor { get; }

        /// <summary>
        /// Creates a VM for a given <code>AlignedXCursor</code>.
        /// </summary>
        /// <param name="cursor">the VM's model</param>
        public AlignedXCursorViewModel(AlignedXCursor cursor) : base(cursor)
        {
            // A new series view model is made for the followed series here, not taken from any
            // shared set of series view models.
            this.Cursor = cursor;
            Series = new LineSeriesViewModel(cursor.Series);
        }
    }
}
