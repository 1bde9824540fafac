using System;
using System.Threading.Tasks;
using DRAVANOR.Cryptography;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///    Password Provider
    ///    
    ///    ReSharper disable once UnusedType.Global
    /// </summary>
    public class PasswordAuthenticator : IPasswordAuthProvider
    {
        // ReSharper disable once UnusedMember.Global
        public String GetPassword()
        {
            return PasswordDialogViewModel.GetPassword();
        }

        // ReSharper disable once UnusedMember.Global
        public Task<String> GetPasswordAsync()
        {
            // The dialog is shown synchronously; the task returned is already complete.
            return Task.FromResult(PasswordDialogViewModel.GetPassword());
        }

    }
}
