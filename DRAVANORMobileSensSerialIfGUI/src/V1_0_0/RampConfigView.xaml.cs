/*
 * WPF user control whose code-behind only loads the layout from its XAML.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0 
{
    /// <summary>
    /// Interaktionslogik für RampConfigView.xaml
    /// </summary>
    public partial class RampConfigView : UserControl
    {
        public RampConfigView()
        {
            // Creates the elements and bindings declared in markup.
            InitializeComponent();
        }
    }
}
