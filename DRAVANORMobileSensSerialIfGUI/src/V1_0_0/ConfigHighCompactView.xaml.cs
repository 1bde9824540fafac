/*
 * Code-behind for a WPF user control; its only logic is the constructor call to
 * InitializeComponent, which loads the XAML layout.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for ConfigHighCompactView.xaml
    /// </summary>
    public partial class ConfigHighCompactView : UserControl
    {
        public ConfigHighCompactView()
        {
            InitializeComponent();
        }
    }
}
