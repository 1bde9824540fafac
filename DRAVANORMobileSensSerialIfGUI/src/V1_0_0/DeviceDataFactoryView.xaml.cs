/*
 * Code-behind for a WPF user control; its structure lives entirely in markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for DeviceDataFactoryView.xaml
    /// </summary>
    public partial class DeviceDataFactoryView : UserControl
    {
        public DeviceDataFactoryView()
        {
            // Without this call the control would have no content.
            InitializeComponent();
        }
    }
}
