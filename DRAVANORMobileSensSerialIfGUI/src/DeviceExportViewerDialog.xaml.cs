/*
 * Hosts the device export viewer dialog, passing the view model to the DlgWindow base and setting
 * it as DataContext before the XAML loads.
 */
using System.Windows;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaktionslogik für DeviceExportViewerDialog.xaml
    /// </summary>
    public partial class DeviceExportViewerDialog : DlgWindow
    {
        public DeviceExportViewerDialog(DeviceExportViewerDialogViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
    }
}
