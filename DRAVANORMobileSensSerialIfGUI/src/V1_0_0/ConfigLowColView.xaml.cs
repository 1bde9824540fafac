using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigLowColView.xaml
    /// </summary>
    public partial class ConfigLowColView : UserControl
    {
        public ConfigLowColView()
        {
            // Column layout is defined in XAML; skipping this leaves an empty control.
            InitializeComponent();
        }
    }
}
