/*
 * Code-behind for a WPF user control that adds no logic beyond building its markup.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupStepDescriptionView.xaml
    /// </summary>
    public partial class SetupStepDescriptionView : UserControl
    {
        public SetupStepDescriptionView()
        {
            // Must run first, before code touches any named child control.
            InitializeComponent();
        }
    }
}
