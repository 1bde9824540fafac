using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for DeviceConfigView.xaml
    /// </summary>
    public partial class DeviceConfigView : UserControl
    {
        public DeviceConfigView()
        {
            // Keep first in the constructor; the XAML-named elements do not exist earlier.
            InitializeComponent();
        }
    }
}
