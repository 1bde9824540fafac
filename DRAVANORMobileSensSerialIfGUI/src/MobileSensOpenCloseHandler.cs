/*
 * Opens a MobileSens device first in Service mode and, when that attempt fails with NoDevice, once
 * more in Updater mode, writing each failure to the Logger. Both attempts pass the same
 * Authenticator. Closing is handed straight to the device. One shared instance is exposed through
 * Default.
 */
#nullable enable

using System;
using System.Threading.Tasks;

using DRAVANOR.Logging;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A singleton class for default open and close mechanism of a <see cref="MobileSens"/> device.
    /// </summary>
    public sealed class MobileSensOpenCloseHandler : IMobileSensOpenCloseHandler
    {
        private MobileSensOpenCloseHandler() { }

        /// <summary>
        /// Static initializers run in textual order, so _Instance exists before Default reads its
        /// Value. The single instance is therefore built when the class is first used, not on a
        /// later access.
        /// </summary>
        private static readonly Lazy<MobileSensOpenCloseHandler> _Instance = new Lazy<MobileSensOpenCloseHandler>(() => new MobileSensOpenCloseHandler());

        /// <inheritdoc cref="IMobileSensOpenCloseHandler"/>
        public static MobileSensOpenCloseHandler Default = _Instance.Value;

        /// <summary>
        /// The <see cref="Authenticator"/> to use,
        /// when the device is in application mode and the open mechanism requires authentication.
        /// </summary>
        public Cryptography.IAuthenticator Authenticator { get; init; }

        /// <inheritdoc/>
        public async Task<Result<SerialIfError>> OpenAsync(MobileSens device)
        {
            Result<SerialIfError> res;
            res = await device.OpenAsync(MobileSensMode.Service, Authenticator);
            if (res.IsError)
            {
                // Only NoDevice from the Service attempt leads to a second attempt in Updater
                // mode. Any other error is logged and returned at once.
                switch (res.Error)
                {
                    default:
                        Logger.WriteLine(MessageType.Error, $"Failed to open Device({Errors.GetErrorMessage(res)})");
                        return res.Error;
                    case SerialIfError.NoDevice:
                        Logger.WriteLine(MessageType.Error, $"Failed to open Device in Service Mode({Errors.GetErrorMessage(res)})");
                        Logger.WriteLine(MessageType.Warning, "Retry open in updater mode");
                        res = await device.OpenAsync(MobileSensMode.Updater, Authenticator);

                        if (res.IsError)
                        {
                            Logger.WriteLine(MessageType.Error, $"Failed to open Device in updater Mode({Errors.GetErrorMessage(res)})");
                            return res;
                        }
                        // A successful Updater retry falls through to the final return with its Ok
                        // result. The caller then sees success even though Service mode was not
                        // reached.
                        break;
                }
            }
            return res;
        }

        /// <inheritdoc/>
        public Task<Result<SerialIfError>> CloseAsync(MobileSens device)
        {
            return device.CloseAsync();
        }
    }
}
