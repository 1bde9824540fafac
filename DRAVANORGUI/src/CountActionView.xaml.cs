/*
 * WPF user control whose constructor just builds its XAML-declared element tree.
 */
namespace DRAVANOR.GUI {
    using System.Windows.Controls;

    /// <summary>
    /// CountActionView
    /// </summary>
    public partial class CountActionView : UserControl {

        public CountActionView() {
            InitializeComponent();
        }
    }
}
