using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigLowEditor.xaml
    /// </summary>
    public partial class ConfigLowEditor : UserControl
    {
        public ConfigLowEditor()
        {
            // Must run before any code touches elements declared in the XAML file.
            InitializeComponent();
        }
    }
}
