using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Führen Sie die End Schrittansichtslogik aus.
    /// </summary>
    public partial class SetupExecuteEndStepView : UserControl
    {
        /// <summary>
        /// Shown as the final step after a configuration has run.
        /// </summary>
        public SetupExecuteEndStepView()
        {
            // Loads the layout; elements defined in XAML exist only afterwards.
            InitializeComponent();
        }
    }
}
