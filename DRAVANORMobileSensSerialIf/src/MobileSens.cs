using DRAVANOR.Cryptography;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// Handler of the events of a <see cref="MobileSens"/>.
    /// </summary>
    public delegate void MobileSensDeviceEventHandler(MobileSens device, ISerialIfDeviceEvent @event);

    /// <summary>
    /// Provider of <see cref="MobileSens"/> device events.
    /// </summary>
    public interface IMobileSensDeviceEventProvider
    {
        event MobileSensDeviceEventHandler DeviceEvent;
    }

    /// <summary>
    /// A MobileSens device on a SerialIf link: its modes, and the command set of the running mode
    /// (<see cref="ApplProto"/> in service mode, <see cref="UpdaterProto"/> in updater mode).
    /// </summary>
    public class MobileSens : SerialIfDeviceHandlerBase, IMobileSensDeviceEventProvider, IEquatable<MobileSens>
    {
        public static readonly Device.Brand DeviceBrand = new("MobileSens");

        private ApplicationProtocol? _ApplProto;
        private UpdaterProtocol? _UpdaterProto;

        public MobileSens(SerialIfDevice serialIfDevice) : base(serialIfDevice)
        {
            serialIfDevice.DeviceEvent += SerialIfDevice_DeviceEvent;
        }

        public event MobileSensDeviceEventHandler? DeviceEvent;

        public Device.IBrand Brand => DeviceBrand;

        public bool IsService => Mode.Equals(MobileSensModeHelpers.ServiceMode);

        public bool IsUpdater => Mode.Equals(MobileSensModeHelpers.UpdaterMode);

        /// <summary>
        /// The application command set; null unless the device is open in service mode.
        /// </summary>
        public ApplicationProtocol? ApplProto => IsService ? _ApplProto : null;

        /// <summary>
        /// The updater command set; null unless the device is open in updater mode.
        /// </summary>
        public UpdaterProtocol? UpdaterProto => IsUpdater ? _UpdaterProto : null;

        /// <summary>
        /// The factory data last written to (or read from) the device.
        /// </summary>
        public DeviceDataFactory? DeviceData { get; private set; }

        /// <summary>
        /// Opens the device in <paramref name="targetMode"/>; <see cref="SerialIfError.NoDevice"/> when service mode is
        /// asked and the device runs the updater (the open handlers then open it in updater mode).
        /// </summary>
        public async Task<Result<SerialIfError>> OpenAsync(MobileSensMode targetMode, IAuthenticator? authenticator)
        {
            var res = await OpenAsync(targetMode.ToSerialIfMode(), authenticator!);
            if (!IsServiceFailed(targetMode, res) || (await OpenAsync()).IsError)
            {
                return res;
            }
            // The failed open closed the link; it was opened again only to ask for the running mode.
            res = await UpdaterAsNoDeviceAsync(res);
            await CloseAsync();
            return res;
        }

        /// <summary>
        /// Sets <paramref name="targetMode"/>; <see cref="SerialIfError.NoDevice"/> when service mode is asked and the
        /// device runs the updater.
        /// </summary>
        public async Task<Result<SerialIfError>> SetStateAsync(MobileSensMode targetMode)
        {
            var res = await SetStateAsync(targetMode.ToSerialIfMode());
            return IsServiceFailed(targetMode, res) ? await UpdaterAsNoDeviceAsync(res) : res;
        }

        /// <summary>Service mode was asked and the device reported another mode's version.</summary>
        private static bool IsServiceFailed(MobileSensMode targetMode, Result<SerialIfError> res)
            => targetMode == MobileSensMode.Service && res.IsError && res.Error == SerialIfError.IfFailed;

        private async Task<Result<SerialIfError>> UpdaterAsNoDeviceAsync(Result<SerialIfError> res)
        {
            var version = await SerialIf.GetModeVersionAsync();
            return version.IsOk && version.Value.Equals(MobileSensModeHelpers.UpdaterMode.Version) ? SerialIfError.NoDevice : res;
        }

        /// <summary>
        /// Unlocks the current mode without credentials.
        /// </summary>
        public Task<Result<SerialIfError>> OpenStateAsync() => OpenStateAsync(null!);

        public Result<SerialIfError> SetDeviceData(DeviceDataFactory data)
        {
            DeviceData = data;
            return Result<SerialIfError>.Ok;
        }

        /// <inheritdoc />
        public override bool ModeChanged()
        {
            _ApplProto = IsService ? new ApplicationProtocol(SerialIf) : null;
            _UpdaterProto = IsUpdater ? new UpdaterProtocol(SerialIf) : null;
            return true;
        }

        /// <inheritdoc />
        public override Task<bool> ModeChangedAsync() => Task.FromResult(ModeChanged());

        public bool Equals(MobileSens? other) => base.Equals(other);

        public override bool Equals(object? other) => Equals(other as MobileSens);

        public override int GetHashCode() => base.GetHashCode();

        private void SerialIfDevice_DeviceEvent(SerialIfDevice device, ISerialIfDeviceEvent @event)
        {
            DeviceEvent?.Invoke(this, @event);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SerialIfDevice.DeviceEvent -= SerialIfDevice_DeviceEvent;
                SerialIfDevice.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override ValueTask DisposeAsyncCore()
        {
            SerialIfDevice.DeviceEvent -= SerialIfDevice_DeviceEvent;
            return SerialIfDevice.DisposeAsync();
        }
    }
}
