/*
 * Code-behind for the setup execution dialog.
 */
using System.Windows;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Interaction logic for SetupExecuteDialog.xaml
    /// </summary>
    public partial class SetupExecuteDialog : DlgWindow
    {
        public SetupExecuteDialog(SetupExecuteViewModel vm)
            : base(vm)
        {
            // DataContext is assigned before InitializeComponent, so XAML bindings resolve against
            // the view model when the view is built.
            DataContext = vm;
            InitializeComponent();
        }
    }
}
