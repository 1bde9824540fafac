/*
 * Window of the factory-data dialog; its view model drives the base dialog window and serves as
 * data context.
 */
using DRAVANOR.GUI;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Interaction logic for DeviceDataFactoryDialog.xaml
    /// </summary>
    public partial class DeviceDataFactoryDialog : DlgWindow
    {
        public DeviceDataFactoryDialog(DeviceDataFactoryDialogViewModel vm, Window owner)
            : base(vm, owner)
        {
            // Set before the markup loads, so its bindings find the view model at once.
            DataContext = vm;
            InitializeComponent();
        }
    }
}
