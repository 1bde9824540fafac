/*
 * Code-behind for the acceleration test window: it builds the XAML content and binds it to the
 * supplied view model.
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
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
