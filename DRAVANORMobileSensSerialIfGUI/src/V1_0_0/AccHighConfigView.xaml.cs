/*
 * Code-behind for a WPF user control; the constructor calls InitializeComponent, which builds the
 * control from its XAML markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for AccHighConfigView.xaml
    /// </summary>
    public partial class AccHighConfigView : UserControl
    {
        public AccHighConfigView()
        {
            InitializeComponent();
        }
    }
}
