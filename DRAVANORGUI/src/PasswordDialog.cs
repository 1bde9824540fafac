/*
 * Window shell for the password prompt: it binds to the view model passed in, and GetPassword
 * hands off to the view model's own prompt flow.
 */
using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///   PasswordDialog
    /// 
    /// Interface for dialog class PasswordDlg
    /// </summary>
    public partial class PasswordDialog : DlgWindow
    {

        public PasswordDialog(PasswordDialogViewModel vm, Window owner) : base(vm,owner)
        {
            DataContext = vm;

            InitializeComponent();
        }

        public static string GetPassword()
        {
            return PasswordDialogViewModel.GetPassword();
        }

    }
}
