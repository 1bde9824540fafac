/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupEditorStepView.xaml
    /// </summary>
    public partial class SetupEditorStepView : UserControl
    {
        public SetupEditorStepView()
        {
            // Builds the elements declared in the XAML, so named controls are null before this
            // call.
            InitializeComponent();
        }
    }
}
