/*
 * WPF user control whose code-behind only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for DeviceDataFactoryEditor.xaml
    /// </summary>
    public partial class DeviceDataFactoryEditor : UserControl
    {
        public DeviceDataFactoryEditor()
        {
            // Fields for elements with x:Name are assigned here.
            InitializeComponent();
        }
    }
}
