using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupEditorView.xaml
    /// </summary>
    public partial class SetupEditorView : UserControl
    {
        /// <summary>
        /// The layout is loaded once when the editor screen is created.
        /// </summary>
        public SetupEditorView()
        {
            // Must run before any code touches elements declared in the XAML.
            InitializeComponent();
        }
    }
}
