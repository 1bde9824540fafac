/*
 * Code-behind for a WPF user control; all content and behavior come from the XAML that
 * InitializeComponent loads.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for AccLowConfigEditor.xaml
    /// </summary>
    public partial class AccLowConfigEditor : UserControl
    {
        public AccLowConfigEditor()
        {
            InitializeComponent();
        }
    }
}
