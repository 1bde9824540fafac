using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// View of a <see cref="CursorViewModel"/>: title and location.
    /// </summary>
    public partial class CursorView : UserControl
    {
        public CursorView()
        {
            InitializeComponent();
        }
    }
}
