/*
 * Asks the user how to authenticate to a device and yields an IAuthenticator: either a password
 * authenticator built from the typed password or whatever the CHAP dialog returns. GetAuth opens
 * the dialog modally over the active window and returns the view model's Result.
 */
using DRAVANOR.Cryptography;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class DeviceAuthDialogViewModel : DlgViewModel<IAuthenticator>
    {
        public RelayCommand CmdCHAP { get; }

        private readonly MobileSens Device;
        private readonly bool isRetry;

        public bool IsRetry => isRetry;
        public string Password
        {
            get => password;
            set => SetExecuteProperty(ref password, value);
        }
        private string password = string.Empty;

        public DeviceAuthDialogViewModel(MobileSens device, bool retry)
        {
            isRetry = retry;
            Device = device;
            CmdCHAP = new(OnCHAP);
        }
        /// <summary>
        /// OK needs a non-empty password; OnOk repeats the check so an empty password never yields
        /// an authenticator.
        /// </summary>
        public override bool AllowOk => Password.Length > 0;

        protected override void OnOk()
        {
            if (!AllowOk) return;
            base.Ok(new PasswordAuth(Password));
        }

        /// <summary>
        /// When the CHAP dialog returns null, this dialog stays open so another choice can be made.
        /// </summary>
        protected void OnCHAP()
        {
            var auth = DeviceAuthCHAPDialogViewModel.GetAuth(Device);
            if (auth != null)
            {
                base.Ok(auth);
            }
        }
        public static IAuthenticator? ShowDialog(DeviceAuthDialogViewModel vm)
        {
            var dlg = new DeviceAuthDialog(vm, WindowHandler.Instance.ActiveWindow);
            dlg.ShowDialog();
            return vm.Result;
        }
        public static IAuthenticator? GetAuth(MobileSens device, bool isRetry = false)
        {
            return ShowDialog(new(device, isRetry));
        }
    }
}
