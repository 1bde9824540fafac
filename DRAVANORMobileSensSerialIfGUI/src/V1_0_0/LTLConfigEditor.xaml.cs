using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0 
{
    /// <summary>
    /// Interaction logic for LTLConfigEditor.xaml.
    /// </summary>
    public partial class LTLConfigEditor : UserControl
    {
        /// <summary>
        /// InitializeComponent must stay the first call so the controls declared in the XAML exist
        /// before anything uses them.
        /// </summary>
        public LTLConfigEditor()
        {
            InitializeComponent();
        }
    }
}
