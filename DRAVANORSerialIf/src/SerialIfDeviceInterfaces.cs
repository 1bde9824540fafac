using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE1006

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Possible serial interface errors.
    /// </summary>
    public enum SerialIfError
    {
        ///<summary>
        ///The message is invalid.
        ///</summary>
        InvalidMsg,

        ///<summary>
        ///A CRC miss match was found in the message.
        ///</summary>
        CRCMismatch,

        ///<summary>
        ///A request id miss match was found in the message.
        ///</summary>
        ReqIDMismatch,

        ///<summary>
        ///The actually received payloadsize does not match the indicated payloadsize in the message.
        ///</summary>
        PlSizeMismatch,

        ///<summary>
        ///The message payload contains an invalid request.
        ///</summary>
        InvalidReq,

        ///<summary>
        ///The requested operation is not implemented.
        ///</summary>
        NotImplemented,

        ///<summary>
        ///The requested operation failed.
        ///</summary>
        Failed,

        ///<summary>
        ///The message payload is invalid.
        ///</summary>
        InvalidPayload,
        
        ///<summary>
        ///The message mode is invalid.
        ///</summary>
        InvalidMode,

        ///<summary>
        ///The device is still closed.
        ///</summary>
        Closed,

        ///<summary>
        ///Authentication failed.
        ///</summary>
        AuthFailed,

        ///<summary>
        /// The resp. did not arrived in time.
        /// Either a timeout or 
        /// human error, resp. not answered.
        ///</summary>
        IfNoResponse = unchecked((int) 0x80000000),

        ///<summary>
        /// An unexpected response was received, 
        /// including also wrong crypto handshakes!
        ///</summary>
        IfInvalidResponse,

        ///<summary>
        /// The module is closed,
        /// and we try to close it,
        /// or just detached the module.
        /// This is an expected behavior
        /// and will be shown as warning,
        /// so user can check the status.
        ///</summary>
        IfClosed,

        ///<summary>
        /// We just failed, 
        /// maybe no device is connected,
        /// or device is just disconnected.
        ///</summary>
        IfFailedSend,

        ///<summary>
        /// Invalid parameter for some
        /// methods.
        ///</summary>
        IfInvalidRequestParamerters,

        ///<summary>
        /// To much data in request.
        ///</summary>
        IfRequestPayloadToLarge,

        ///<summary>
        /// Response was aborted.
        ///</summary>
        IfAborted,

        ///<summary>
        /// Request was terminated.
        ///</summary>
        IfFailed,

        ///<summary>
        /// Device unavailable.
        ///</summary>
        IfAccessFailed,

        ///<summary>
        /// An error occurred in the HAL.
        ///</summary>
        IfHalError,

        ///<summary>
        /// Congestion control blocks the
        /// operation, the operation can be
        /// re-triggert later ...
        ///</summary>
        IfCongestion,

        ///<summary>
        /// The version is invalid.
        ///</summary>
        IfInvalidVersion,

        ///<summary>
        /// The protocol is invalid.
        ///</summary>
        IfInvalidProto,

        ///<summary>
        /// The device was disconnected.
        ///</summary>
        Disconnected,

        ///<summary>
        /// The port is in use by another operation.
        ///</summary>
        PortInUse,

        ///<summary>
        /// The device is not available.
        ///</summary>
        NotAvailable,

        ///<summary>
        /// No device is selected or attached.
        ///</summary>
        NoDevice,

        ///<summary>
        /// The device is not open.
        ///</summary>
        NotOpen,

        ///<summary>
        /// The file was not found.
        ///</summary>
        FileNotFound,

        ///<summary>
        /// The device is in the wrong mode for the export.
        ///</summary>
        DeviceExportErrorWrongMode,

        ///<summary>
        /// The data has the wrong byte order.
        ///</summary>
        WrongSByteOrder,

        ///<summary>
        /// The device timed out.
        ///</summary>
        RemoteTimeout,

        ///<summary>
        /// The permission was not granted.
        ///</summary>
        NoPermission,

        ///<summary>
        /// No data is available.
        ///</summary>
        NoData,

        ///<summary>
        /// A value is invalid.
        ///</summary>
        InvalidValue,

        ///<summary>
        /// An argument is invalid.
        ///</summary>
        InvalidArgument,

        ///<summary>
        /// An exception occurred.
        ///</summary>
        ErrorEx,
    }

    /// <summary>
    /// The device state.
    /// </summary>
    public enum DeviceStateEvent
    {
        /// <summary>
        /// Device lifecycle notifications sent through ISerialIfDeviceEventProvider.
        /// </summary>
        Disconnected,
        Connected,
        Opened,
        Closed,
        ModeChanged,
        ModeOpened,
    }

    /// <summary>
    /// Result of GetModeOpenAsync: AuthReq sits between Closed and Open and says an authenticator
    /// is needed to go on.
    /// </summary>
    public enum SerialIfOpenState
    {
        Closed,
        AuthReq,
        Open,
    }

    /// <summary>
    /// A device event handler.
    /// </summary>
    public delegate void SerialIfDeviceEventHandler(SerialIfDevice device, ISerialIfDeviceEvent @event);

    /// <summary>
    /// Provider interface for device event.
    /// </summary>
    public interface ISerialIfDeviceEventProvider
    {
        event SerialIfDeviceEventHandler DeviceEvent;
    }


    /// <summary>
    /// The device interface, used
    /// in DRAVANOR Editor.
    /// </summary>
    public interface ISerialIfDevice : IDisposable, IEquatable<ISerialIfDevice>
    {
        bool IsConnected { get; }

        IString Title { get; }

        string SerialNumber { get; }

        SerialIfConfig Config { get; }

        Maybe<SerialIfMode> Mode { get; }

        Maybe<VersionExt> ModeVersion { get; }

        /// <summary>
        /// The authenticator overloads cover modes that need the AuthReq step; the others take no
        /// credentials.
        /// </summary>
        Task<Result<SerialIfError>> OpenAsync(SerialIfMode targetMode, DRAVANOR.Cryptography.IAuthenticator authenticator);

        Task<Result<SerialIfError>> OpenAsync();

        Task<Result<SerialIfError>> SetStateAsync(SerialIfMode targetMode, DRAVANOR.Cryptography.IAuthenticator authenticator);

        Task<Result<SerialIfError>> SetStateAsync(SerialIfMode targetMode);

        Task<Result<SerialIfOpenState, SerialIfError>> GetModeOpenAsync();

        Task<Result<SerialIfError>> OpenStateAsync(DRAVANOR.Cryptography.IAuthenticator authenticator);

        Task<Result<SerialIfError>> CloseStateAsync();

        Task<Result<SerialIfError>> CloseAsync();

        Result<SerialIfError> Close();

        /// <summary>
        /// Force is false by default; overloads without a mode or authenticator leave those out.
        /// </summary>
        Task<Result<SerialIfError>> ResetAsync(SerialIfMode targetMode, DRAVANOR.Cryptography.IAuthenticator authenticator, bool force = false);

        Task<Result<SerialIfError>> ResetAsync(DRAVANOR.Cryptography.IAuthenticator authenticator);

        Task<Result<SerialIfError>> ResetAsync(SerialIfMode targetMode, bool force = false);

        Task<Result<SerialIfError>> ResetAsync(bool force);

        Task<Result<SerialIfError>> ResetAsync();

        /// <summary>
        /// Called by SerialIfDeviceCollector after Close, when the handle of the device has been
        /// removed.
        /// </summary>
        void Disconnected();

        /// <summary>
        /// Comes in a blocking and an async form; both give the challenge bytes or a SerialIfError.
        /// </summary>
        Result<byte[], SerialIfError> GetChallenge();

        Task<Result<byte[], SerialIfError>> GetChallengeAsync();
    }
}
