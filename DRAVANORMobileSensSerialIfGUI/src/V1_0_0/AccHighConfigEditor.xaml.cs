/*
 * Code-behind for a WPF user control; its constructor only loads the layout declared in the paired
 * XAML markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for AccHighConfigEditor.xaml
    /// </summary>
    public partial class AccHighConfigEditor : UserControl
    {
        public AccHighConfigEditor()
        {
            InitializeComponent();
        }
    }
}
