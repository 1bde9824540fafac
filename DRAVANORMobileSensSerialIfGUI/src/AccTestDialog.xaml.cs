/*
 * Builds a dialog window whose view model is passed both to the base DlgWindow and set as the
 * binding data context.
 */
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for AccTestDialog.xaml
    /// </summary>
    public partial class AccTestDialog : DlgWindow
    {
        public AccTestDialog(AccTestDialogViewModel vm) : base(vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
