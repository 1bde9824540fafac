/*
 * Opens a MobileSens device in steps: a plain open, a switch to Service state (falling back to
 * Updater state), a read of the mode open state, a close of that state if it is already open, and
 * finally opening the state. When the device reports that authentication is required, credentials
 * come from DeviceAuthDialogViewModel.GetAuth, asked again after each rejected attempt. When any
 * step fails, OpenAsync closes the device again before returning the error.
 */
#nullable enable

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A singleton class for an open and close mechanism of a <see cref="MobileSens"/> device,
    /// which requires authentication, when the device is not in bootloader mode.
    /// </summary>
    public sealed class MobileSensOpenCloseHandlerAuth : IMobileSensOpenCloseHandler
    {
        private MobileSensOpenCloseHandlerAuth() { }

        private static readonly Lazy<MobileSensOpenCloseHandlerAuth> _Instance = new Lazy<MobileSensOpenCloseHandlerAuth>(() => new MobileSensOpenCloseHandlerAuth());

        /// <inheritdoc cref="IMobileSensOpenCloseHandler"/>
        public static MobileSensOpenCloseHandlerAuth Default = _Instance.Value;

        /// <summary>
        /// Returns false when GetAuth yields null, which ends the authentication loop. The retry
        /// argument is false for the first request and true after a rejected OpenStateAsync.
        /// </summary>
        private static bool TryGetAuthentication(MobileSens device, [MaybeNullWhen(false)] out Cryptography.IAuthenticator auth, bool retry)
        {
            auth = DeviceAuthDialogViewModel.GetAuth(device, retry);
            return auth is not null;
        }

        public async Task<Result<SerialIfError>> OpenAsync(MobileSens device)
        {
            Result<SerialIfError> res = await _OpenAsync(device);
            if (res.IsError)
            {
                // The close result is ignored, so the caller receives the error of the failed
                // step. This also covers NoPermission when no credentials were given.
                await CloseAsync(device);
            }
            return res;
        }

        private async Task<Result<SerialIfError>> _OpenAsync(MobileSens device)
        {
            var res = await device.OpenAsync();
            if (res.IsError)
            {
                return res;
            }
            res = await device.SetStateAsync(MobileSensMode.Service);
            if (res.IsError)
            {
                // Only these two errors lead to the Updater attempt. Any other error from the
                // Service switch ends the open unchanged.
                if (res.Error == SerialIfError.NoDevice || res.Error == SerialIfError.InvalidValue)
                {// Is in updater mode
                    res = await device.SetStateAsync(MobileSensMode.Updater);
                    if (res.IsError)
                    {
                        return res;
                    }
                }
                else
                {
                    return res;
                }
            }

            var openState = await device.GetModeOpenAsync();
            if (openState.IsError)
            {
                return openState.Error;
            }
            // State is open, devices requires close state
            if (openState.Value.IsOpen())
            {// This should not happen
                res = await device.CloseStateAsync();
                if (res.IsError)
                {
                    return res;
                }
                // The open state is read again after CloseStateAsync, so the authentication check
                // below works on the closed state.
                openState = await device.GetModeOpenAsync();
                if (openState.IsError)
                {
                    return openState.Error;
                }
            }

            if (openState.Value.AuthRequired())
            {
                bool retry = false;
                // The loop ends only on a successful OpenStateAsync or when no authenticator is
                // returned, which yields NoPermission. Example: wrong credentials are rejected
                // (retry false), the next request has retry true, and correct credentials return
                // Ok.
                while (TryGetAuthentication(device, out var auth, retry))
                {
                    var authRes = await device.OpenStateAsync(auth);
                    if (authRes.IsOk)
                    {
                        return authRes;
                    }
                    else
                    {
                        retry = true;
                    }
                }
                return SerialIfError.NoPermission;
            }
            // Without required authentication the state is opened with no authenticator.
            return await device.OpenStateAsync();
        }

        public Task<Result<SerialIfError>> CloseAsync(MobileSens device)
        {
            return device.CloseAsync();
        }
    }
}
