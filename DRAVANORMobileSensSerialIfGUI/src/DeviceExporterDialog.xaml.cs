/*
 * Hosts the exporter dialog, passing the view model to the DlgWindow base and binding it as
 * DataContext after the XAML loads.
 */
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaktionslogik für DeviceExporterDialog.xaml
    /// </summary>
    public partial class DeviceExporterDialog : DlgWindow
    {
        public DeviceExporterDialog(DeviceExporterDialogViewModel vm) : base(vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
