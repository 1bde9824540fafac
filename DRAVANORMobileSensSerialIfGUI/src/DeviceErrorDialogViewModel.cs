/*
 * Shows the error state of a device in a dialog. On load, and again whenever GetDeviceErrorsCmd
 * runs, GetDeviceErrors asks the application protocol for the error info, the current errors and
 * the full error list, in that order. It wraps each result in view models that the window binds
 * to. The first failing request closes the dialog, and properties set by earlier requests keep
 * their new values.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.SerialIf;
using System.Threading.Tasks;
using System.Threading;
using DRAVANOR.GUI.Device;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class DeviceErrorDialogViewModel : DeviceCtrlAsyncDialogViewModel
    {
        private DeviceErrorInfoViewModel _DeviceErrorInfo;

        public DeviceTaskApplCommand GetDeviceErrorsCmd { get; }

        public DeviceErrorInfoViewModel DeviceErrorInfo
        {
            get => _DeviceErrorInfo;
            set => this.SetProperty(ref _DeviceErrorInfo, value);
        }

        /// <summary>
        /// Both lists start empty rather than null, so bindings have a value before loading
        /// completes.
        /// </summary>
        private DeviceErrorViewModel[] _DeviceErrors = System.Array.Empty<DeviceErrorViewModel>();
        private DeviceErrorViewModel[] _AllErrors = System.Array.Empty<DeviceErrorViewModel>();

        public DeviceErrorViewModel[] DeviceErrors
        {
            get => _DeviceErrors;
            set => this.SetProperty(ref _DeviceErrors, value);
        }
        public DeviceErrorViewModel[] AllErrors
        {
            get => _AllErrors;
            set => this.SetProperty(ref _AllErrors, value);
        }
        public DeviceErrorDialogViewModel(IMobileSensViewModelProvider vmProvider)
            : base(vmProvider)
        {
            this.GetDeviceErrorsCmd = new DeviceTaskApplCommand(this, this.GetDeviceErrors);
        }

        /// <summary>
        /// The view model is disposed when the modal dialog returns.
        /// </summary>
        public static void ShowDialog(IMobileSensViewModelProvider vmProvider)
        {

            using (DeviceErrorDialogViewModel vm = new(vmProvider))
            {
                DeviceErrorDialog dlg = new(vm);
                dlg.ShowDialog();
            }
        }

        private async Task GetDeviceErrors(ApplicationProtocol appl, CancellationToken token)
        {
            Result<Device.DeviceErrorInfo, SerialIfError> devInfoRes = await appl.GetDeviceErrorInfoAsync();
            if (devInfoRes.IsError)
            {
                this.Close();
                return;
            }
            this.DeviceErrorInfo = new DeviceErrorInfoViewModel(devInfoRes.Value);
            Result<Device.DeviceError[], SerialIfError> devErrorsRes = await appl.GetDeviceErrorsAsync();
            if (devErrorsRes.IsError)
            {
                this.Close();
                return;
            }
            // Each device error becomes one DeviceErrorViewModel, and the collection expression
            // copies them into a new array that replaces the previous list.
            this.DeviceErrors = [.. devErrorsRes.Value.ExecEach(m => { return new DeviceErrorViewModel(m); })];
            Result<Device.DeviceError[], SerialIfError> allDevErrorsRes = await appl.GetAllDeviceErrorsAsync();
            if (allDevErrorsRes.IsError)
            {
                this.Close();
                return;
            }
            this.AllErrors = [.. allDevErrorsRes.Value.ExecEach(m => { return new DeviceErrorViewModel(m); })];
        }
        /// <summary>
        /// Runs the same fetch as the command, through the task handler.
        /// </summary>
        protected override Task OnLoadedAsync()
        {
            return DeviceTaskApplHelpers.ExecuteAppl(this.TaskHandler, this.GetDeviceErrors);
        }
    }
}
