/*
 * WPF user control that only loads its XAML-defined layout on construction.
 */
namespace DRAVANOR.GUI {
    using System.Windows.Controls;

    /// <summary>
    /// ActionView
    /// </summary>
    public partial class ActionView : UserControl {

        public ActionView() {
            InitializeComponent();
        }
    }
}
