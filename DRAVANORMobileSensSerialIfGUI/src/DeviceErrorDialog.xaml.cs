/*
 * Code-behind for the device error window: it initializes the XAML content and uses the given view
 * model as both base dialog model and data context.
 */
namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    using DRAVANOR.GUI;

    /// <summary>
    /// Interaction logic for DeviceErrorDialog.xaml
    /// </summary>
    public partial class DeviceErrorDialog : DlgWindow
    {
        public DeviceErrorDialog(DeviceErrorDialogViewModel vm)
            : base(vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
