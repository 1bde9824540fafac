/*
 * WPF user control code-behind; all of its content is declared in the paired XAML markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigLowCompactView.xaml
    /// </summary>
    public partial class ConfigLowCompactView : UserControl
    {
        public ConfigLowCompactView()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
