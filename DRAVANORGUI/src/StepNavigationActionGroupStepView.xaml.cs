using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Represents a step view displaying the ActionGroup.
    /// </summary>
    public partial class StepNavigationActionGroupStepView : UserControl
    {
        /// <summary>
        /// Constructor for the <see cref="StepNavigationActionGroupStepView"/>.
        /// </summary>
        public StepNavigationActionGroupStepView()
        {
            // Loads this view's XAML markup, which must happen before anything defined in that
            // markup is used.
            InitializeComponent();
        }
    }
}
