using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigLowView.xaml
    /// </summary>
    public partial class ConfigLowView : UserControl
    {
        public ConfigLowView()
        {
            // Builds the visual tree from XAML; later constructor code must follow it.
            InitializeComponent();
        }
    }
}
