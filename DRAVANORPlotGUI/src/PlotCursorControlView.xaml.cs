using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// View of a <see cref="PlotCursorControlViewModel"/>: buttons to add and remove cursors
    /// and the list of cursors.
    /// </summary>
    public partial class PlotCursorControlView : UserControl
    {
        public PlotCursorControlView()
        {
            InitializeComponent();
        }
    }
}
