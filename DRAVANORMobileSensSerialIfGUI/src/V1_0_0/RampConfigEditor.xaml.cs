/*
 * WPF user control whose behaviour lives entirely in its XAML markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0 
{
    /// <summary>
    /// Interaktionslogik für RampConfigEditor.xaml
    /// </summary>
    public partial class RampConfigEditor : UserControl
    {
        public RampConfigEditor()
        {
            // Loads the XAML-declared elements into this control.
            InitializeComponent();
        }
    }
}
