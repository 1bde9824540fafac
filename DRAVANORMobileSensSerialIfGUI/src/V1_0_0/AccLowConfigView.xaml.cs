using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for AccLowConfigView.xaml
    /// </summary>
    public partial class AccLowConfigView : UserControl
    {
        public AccLowConfigView()
        {
            // Without InitializeComponent the view shows nothing, since WPF builds the visual tree
            // here.
            InitializeComponent();
        }
    }
}
