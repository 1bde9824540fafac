/*
 * WPF user control whose code only loads its markup-defined content at construction.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupExecutePreUpdateStepView.xaml
    /// </summary>
    public partial class SetupExecutePreUpdateStepView : UserControl
    {
        public SetupExecutePreUpdateStepView()
        {
            // Named markup elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
