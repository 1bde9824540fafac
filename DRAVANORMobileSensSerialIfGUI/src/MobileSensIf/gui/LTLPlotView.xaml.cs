using System.Windows.Controls;

namespace MobileSensIf.gui
{
    /// <summary>
    /// Interaction logic for LTLPlotView.xaml
    /// </summary>
    public partial class LTLPlotView : UserControl
    {
        public LTLPlotView()
        {
            // Builds the child elements declared in the paired markup; needed before use.
            InitializeComponent();
        }
    }
}
