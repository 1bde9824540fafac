using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0 
{
    /// <summary>
    /// Interaction logic for LTLConfigView.xaml.
    /// </summary>
    public partial class LTLConfigView : UserControl
    {
        /// <summary>
        /// Only the XAML layout is loaded, and this view adds no logic beyond what the markup
        /// declares.
        /// </summary>
        public LTLConfigView()
        {
            InitializeComponent();
        }
    }
}
