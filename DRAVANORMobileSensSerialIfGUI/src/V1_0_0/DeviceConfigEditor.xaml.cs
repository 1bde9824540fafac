/*
 * Code-behind for a WPF user control that adds nothing beyond its XAML.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for DeviceConfigEditor.xaml
    /// </summary>
    public partial class DeviceConfigEditor : UserControl
    {
        public DeviceConfigEditor()
        {
            // Loads the compiled markup into this control.
            InitializeComponent();
        }
    }
}
