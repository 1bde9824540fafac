/*
 * WPF user control backed by XAML markup.
 */
namespace DRAVANOR.GUI {
    using System.Windows.Controls;

    /// <summary>
    /// ActionGroupView
    /// </summary>
    public partial class ActionGroupView : UserControl {

        public ActionGroupView() {
            // Builds the element tree from the markup; nothing renders without it.
            InitializeComponent();
        }
    }
}
