/*
 * Firmware update window that passes its view model to the DlgWindow base and sets it as
 * DataContext for the XAML bindings.
 */
using System.Windows.Controls;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaktionslogik für FirmwareUpdateDialog.xaml
    /// </summary>
    public partial class FirmwareUpdateDialog : DlgWindow
    {
        public FirmwareUpdateDialog(FirmwareUpdateDialogViewModel vm)
            : base(vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
