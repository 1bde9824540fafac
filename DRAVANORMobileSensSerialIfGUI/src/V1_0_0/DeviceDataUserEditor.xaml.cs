/*
 * WPF user control whose code-behind adds no logic beyond its XAML layout.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0 
{
    /// <summary>
    /// Interaktionslogik für DeviceDataUserEditor.xaml
    /// </summary>
    public partial class DeviceDataUserEditor : UserControl
    {
        public DeviceDataUserEditor()
        {
            // Builds the element tree declared in the XAML file.
            InitializeComponent();
        }
    }
}
