using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System.ComponentModel;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Dialog that edits the factory data of a device; its result is the edited record, null when
    /// cancelled.
    /// </summary>
    public class DeviceDataFactoryDialogViewModel : DlgViewModel<DeviceDataFactory?>
    {
        private readonly DeviceDataFactoryViewModel _DeviceData;

        /// <summary>
        /// Blocks until the dialog closes.
        /// </summary>
        public static DeviceDataFactory? ShowDialog(DeviceDataFactoryDialogViewModel vm)
        {
            DlgWindow dlg = new DeviceDataFactoryDialog(vm, WindowHandler.Instance.ActiveWindow);
            dlg.ShowDialog();
            return vm.Result;
        }

        /// <summary>
        /// Edits <paramref name="current"/> (or a blank record when the device holds none); the
        /// record is stamped with today's date and <paramref name="applVersion"/>, the firmware that
        /// writes it.
        /// </summary>
        public static DeviceDataFactory? GetDeviceData(VersionExt applVersion, DeviceDataFactory? current)
        {
            return ShowDialog(new DeviceDataFactoryDialogViewModel(applVersion, current));
        }

        public DeviceDataFactoryDialogViewModel(VersionExt applVersion, DeviceDataFactory? current)
        {
            _DeviceData = current is not null
                ? new DeviceDataFactoryViewModel(current, applVersion)
                : new DeviceDataFactoryViewModel(applVersion);
        }

        public DeviceDataFactoryViewModel DeviceData => _DeviceData;

        public override bool AllowOk => DeviceData.IsOk;

        public override bool AllowCancel => true;

        protected override void OnLoaded()
        {
            base.OnLoaded();
            DeviceData.PropertyChanged += DeviceData_PropertyChanged;
        }

        protected override void OnClosed()
        {
            DeviceData.PropertyChanged -= DeviceData_PropertyChanged;
            base.OnClosed();
        }

        private void DeviceData_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any field change may flip IsOk, so the OK command is checked again.
            this.OnCanExecuteChanged();
        }

        protected override void OnOk()
        {
            if (AllowOk)
            {
                Result = _DeviceData.ToDeviceData();
            }
        }
    }
}
