/*
 * WPF user control whose content is declared entirely in its XAML markup.
 */
namespace DRAVANOR.GUI {
    using System.Windows.Controls;

    /// <summary>
    /// ActionBaseView
    /// </summary>
    public partial class ActionBaseView : UserControl {

        public ActionBaseView() {
            InitializeComponent();
        }
    }
}
