/*
 * WPF user control whose constructor only builds the content declared in XAML.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public partial class SwTriggerConfigEditor : UserControl
    {
        public SwTriggerConfigEditor()
        {
            InitializeComponent();
        }
    }
}
