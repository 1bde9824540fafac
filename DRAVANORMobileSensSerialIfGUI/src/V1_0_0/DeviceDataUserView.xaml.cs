/*
 * WPF user control with no code-behind logic beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0 
{
    /// <summary>
    /// Interaction logic for DeviceDataUserView.xaml.
    /// </summary>
    public partial class DeviceDataUserView : UserControl
    {
        public DeviceDataUserView()
        {
            // Without this call the control would render empty.
            InitializeComponent();
        }
    }
}
