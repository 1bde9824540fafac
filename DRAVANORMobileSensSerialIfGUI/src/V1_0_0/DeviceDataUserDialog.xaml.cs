/*
 * Window for editing user device data: the constructor binds the given view model before loading
 * the markup, and GetDeviceData hands off to the view model's dialog flow.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public partial class DeviceDataUserDialog : DlgWindow
    {
        public DeviceDataUserDialog(DeviceDataUserDialogViewModel vm, Window owner)
            : base(vm, owner)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public static DeviceDataUser GetDeviceData(DeviceDataUser deviceData)
        {
            return DeviceDataUserDialogViewModel.GetDeviceData(deviceData);
        }
    }
}
