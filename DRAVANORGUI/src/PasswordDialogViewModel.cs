/*
 * Holds the password typed into PasswordDialog and copies it into Result only when the user
 * confirms with OK. GetPassword creates a fresh model, shows the dialog modally with the active
 * window as owner, and returns Result, so a cancelled prompt returns whatever Result holds by
 * default rather than the typed text.
 */
namespace DRAVANOR.GUI
{
    /// <summary>
    ///   PasswordDialogViewModel
    ///   
    /// Interface for dialog class PasswordDlg
    /// </summary>
    public class PasswordDialogViewModel : DlgViewModel<string>
    {
        #region VM Properties
        private string password;

        public string Password
        {
            get 
            { 
                return password; 
            }
            set 
            { 
                SetProperty(ref password, value); 
            }            
        }
        #endregion

        public override bool AllowCancel => true;

        #region dialog logic
        public static string ShowDialog(PasswordDialogViewModel vm)
        {
            PasswordDialog _dlg = new PasswordDialog(vm, WindowHandler.Instance.ActiveWindow);
            _dlg.ShowDialog();
            // Returns the raw Password even if the user cancelled; GetPassword reads Result
            // instead to get only a confirmed value.
            return vm.Password;
        }
        public static string GetPassword()
        {
            PasswordDialogViewModel vm = new PasswordDialogViewModel();
            ShowDialog(vm);
            return vm.Result;
        }

        protected override void OnOk()
        {
            Result = password;
            base.OnOk();
        }
        #endregion
    }
}
