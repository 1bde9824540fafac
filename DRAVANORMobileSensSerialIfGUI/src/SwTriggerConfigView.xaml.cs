/*
 * Code-behind for a WPF user control whose content is defined in XAML.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public partial class SwTriggerConfigView : UserControl
    {
        public SwTriggerConfigView()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
