#nullable enable
using DRAVANOR.Cryptography;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Representation of a DRAVANOR Serial Interface device.
    /// Provide the representation of the serial state and functions to change  this state.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
    public abstract class SerialIfDeviceHandlerBase
        : SerialIfDeviceBaseProto, ISerialIfDevice, ISerialIfDeviceHandler,
            IEquatable<SerialIfDeviceHandlerBase>, IEquatable<SerialIfDevice>
    {
        #region Abstract Methods and Properties

        /// <summary>
        /// Gets SerialIfDevice.
        /// </summary>
        /// <value>
        /// SerialIfDevice property gets value.
        /// </value>
        public SerialIfDevice SerialIfDevice { get; }

        #endregion

        /// <summary>
        /// Wraps the device: shares its protocol and becomes its handler, so mode changes call back
        /// into this object.
        /// </summary>
        protected SerialIfDeviceHandlerBase(SerialIfDevice serialIfDevice) : base(serialIfDevice.SerialIf)
        {
            SerialIfDevice = serialIfDevice;
            serialIfDevice.DeviceHandler = this;
        }

        #region ISerialIfDevice

        /// <inheritdoc />
        public bool IsConnected => SerialIfDevice.IsConnected;

        /// <inheritdoc />
        public IString Title => SerialIfDevice.Title;

        /// <inheritdoc />
        public string SerialNumber => SerialIfDevice.SerialNumber;

        /// <inheritdoc />
        public SerialIfConfig Config => SerialIfDevice.Config;

        /// <inheritdoc />
        public Maybe<SerialIfMode> Mode => SerialIfDevice.Mode;

        /// <inheritdoc />
        public Maybe<VersionExt> ModeVersion => SerialIfDevice.ModeVersion;

        /// <inheritdoc />
        public Task<Result<SerialIfError>> OpenAsync(SerialIfMode targetMode, IAuthenticator authenticator)
            => SerialIfDevice.OpenAsync(targetMode, authenticator);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> OpenAsync() => SerialIfDevice.OpenAsync();

        /// <inheritdoc />
        public Task<Result<SerialIfError>> SetStateAsync(SerialIfMode targetMode, IAuthenticator authenticator)
            => SerialIfDevice.SetStateAsync(targetMode, authenticator);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> SetStateAsync(SerialIfMode targetMode)
            => SerialIfDevice.SetStateAsync(targetMode);

        /// <inheritdoc />
        public Task<Result<SerialIfOpenState, SerialIfError>> GetModeOpenAsync() => SerialIfDevice.GetModeOpenAsync();

        /// <inheritdoc />
        public Task<Result<SerialIfError>> OpenStateAsync(IAuthenticator authenticator)
            => SerialIfDevice.OpenStateAsync(authenticator);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> CloseStateAsync() => SerialIfDevice.CloseStateAsync();

        /// <inheritdoc />
        public Task<Result<SerialIfError>> CloseAsync() => SerialIfDevice.CloseAsync();

        /// <inheritdoc />
        public Result<SerialIfError> Close() => SerialIfDevice.Close();

        /// <inheritdoc />
        public Task<Result<SerialIfError>> ResetAsync(SerialIfMode targetMode, IAuthenticator authenticator,
            bool force = false)
            => SerialIfDevice.ResetAsync(targetMode, authenticator, force);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> ResetAsync(IAuthenticator authenticator)
            => SerialIfDevice.ResetAsync(SerialIfDevice.Mode.ValueOrDefault(SerialIfProtocol.BootMode),
                authenticator, true);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> ResetAsync(SerialIfMode targetMode, bool force = false)
            => SerialIfDevice.ResetAsync(targetMode, force);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> ResetAsync(bool force) => SerialIfDevice.ResetAsync(force);

        /// <inheritdoc />
        public Task<Result<SerialIfError>> ResetAsync() => SerialIfDevice.ResetAsync();

        /// <inheritdoc />
        public Result<byte[], SerialIfError> GetChallenge() => SerialIfDevice.GetChallenge();

        /// <inheritdoc />
        public Task<Result<byte[], SerialIfError>> GetChallengeAsync() => SerialIfDevice.GetChallengeAsync();

        /// <inheritdoc />
        public void Disconnected() => SerialIfDevice.Disconnected();

        #endregion

        #region IEquatable

        /// <inheritdoc />
        public bool Equals(SerialIfDeviceHandlerBase? other) => base.Equals((SerialIfDeviceBaseProto?)other);

        /// <inheritdoc />
        public override bool Equals(object? other) => Equals(other as SerialIfDeviceHandlerBase);

        /// <inheritdoc />
        public bool Equals(SerialIfDevice? other) => base.Equals(other?.SerialIf);

        /// <inheritdoc />
        public bool Equals(ISerialIfDevice? other) => Equals(other as SerialIfDevice);

        /// <inheritdoc />
        [Pure] // ReSharper disable once BaseObjectGetHashCodeCallInGetHashCode
        public override int GetHashCode() => base.GetHashCode();

        #endregion

        #region Methods

        /// <summary>
        /// Checks if the mode has changed.
        /// </summary>
        /// <returns>
        /// True if the mode has changed.
        /// </returns>
        public abstract bool ModeChanged();

        /// <summary>
        /// Checks if the mode has changed.
        /// </summary>
        /// <returns>
        /// True if the mode has changed.
        /// </returns>
        public abstract Task<bool> ModeChangedAsync();

        #endregion
    }
}
