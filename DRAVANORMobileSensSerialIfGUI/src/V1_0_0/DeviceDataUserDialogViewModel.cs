/*
 * Runs a modal dialog over a DeviceDataUserViewModel and returns the edited DeviceDataUser as the
 * dialog result. While the window is open, each property change in the inner model is forwarded as
 * a can-execute change. This makes the OK command re-read AllowOk, which asks the inner model's
 * IsOk.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System.ComponentModel;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class DeviceDataUserDialogViewModel : DlgViewModel<DeviceDataUser>
    {
        private readonly DeviceDataUserViewModel _DeviceData;

        /// <summary>
        /// Blocks until the window closes, then returns the Result the base class holds; OnOk sets
        /// it through Ok.
        /// </summary>
        public static DeviceDataUser ShowDialog(DeviceDataUserDialogViewModel vm)
        {
            DlgWindow dlg = new DeviceDataUserDialog(vm, WindowHandler.Instance.ActiveWindow);
            dlg.ShowDialog();
            return vm.Result;
        }
        public static DeviceDataUser GetDeviceData(DeviceDataUser deviceData)
        {
            return ShowDialog(new DeviceDataUserDialogViewModel(deviceData));
        }

        /// <summary>
        /// A null argument gives a blank model dated today instead of copying fields.
        /// </summary>
        public DeviceDataUserDialogViewModel(DeviceDataUser deviceData)
        {
            if (deviceData is not null)
            {
                _DeviceData = new DeviceDataUserViewModel(deviceData);
            }
            else
            {
                _DeviceData = new DeviceDataUserViewModel();
            }
        }

        public DeviceDataUserViewModel DeviceData => _DeviceData;

        public override bool AllowOk => DeviceData.IsOk;

        public override bool AllowCancel => true;

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Subscribed on load and removed on close, so the handler is attached only while the
            // window is open.
            DeviceData.PropertyChanged += DeviceData_PropertyChanged;
        }
        protected override void OnClosed()
        {
            DeviceData.PropertyChanged -= DeviceData_PropertyChanged;
            base.OnClosed();
        }

        private void DeviceData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnCanExecuteChanged();
        }

        protected override void OnOk()
        {
            if (AllowOk)
            {
                Ok(_DeviceData.ToDeviceData());
            }
        }
    }
}
