using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigHighView.xaml
    /// </summary>
    public partial class ConfigHighView : UserControl
    {
        public ConfigHighView()
        {
            // Loads the full view layout; keep any added setup code below this line.
            InitializeComponent();
        }
    }
}
