namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// ViewModel for a plain vertical <code>Cursor</code>.
    /// </summary>
    public class CursorViewModel : CursorBaseViewModel
    {
        /// <summary>
        /// The <code>Cursor</code> represented by this ViewModel.
        /// </summary>
        public new Cursor Cursor { get; }

        /// <summary>
        /// Creates a VM for a given <code>Cursor</code>.
        /// </summary>
        /// <param name="cursor">the VM's model</param>
        public CursorViewModel(Cursor cursor) : base(cursor)
        {
            Cursor = cursor;
        }
    }
}
