using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for StepNavigationControl.xaml
    /// </summary>
    public partial class StepNavigationControl : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the elements declared in the XAML exist before
        /// use.
        /// </summary>
        public StepNavigationControl()
        {
            InitializeComponent();
        }
    }
}
