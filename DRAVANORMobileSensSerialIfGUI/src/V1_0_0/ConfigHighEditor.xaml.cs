using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigHighEditor.xaml
    /// </summary>
    public partial class ConfigHighEditor : UserControl
    {
        public ConfigHighEditor()
        {
            // The editor's fields and bindings come from XAML and exist only after this call.
            InitializeComponent();
        }
    }
}
