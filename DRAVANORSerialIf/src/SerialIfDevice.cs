/*
 * Wraps a serial interface link with a single-holder semaphore so that opening, mode switching,
 * mode opening, closing, resetting, disconnecting and disposing run one at a time. Each public
 * operation takes the semaphore with a 500 ms timeout, calls an underscore-prefixed worker, and
 * releases it; workers call each other freely without taking it again. A full open goes through
 * _OpenAsync for the link, then _SetStateAsync to read the mode version, switch out of boot mode
 * and verify the target, then _OpenStateAsync to open the mode with an authenticator. State-change
 * events raised while the semaphore is held are queued and delivered only after release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DRAVANOR.Cryptography;
using DRAVANOR.Logging;
using static DRAVANOR.SerialIf.Errors;

namespace DRAVANOR.SerialIf
{
    public class SerialIfDevice : SerialIfDeviceBaseProto, ISerialIfDevice, ISerialIfDeviceEventProvider, IEquatable<ISerialIfDevice>,
                                  IEquatable<SerialIfDevice>
    {
        /// <summary>
        /// Initial count 1, so only one caller holds it at a time. SemaphoreSlim is not reentrant,
        /// so a worker that tried to take it again while its caller held it would wait out the 500
        /// ms timeout and fail.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim __accessSem = new(1);
        /// <summary>
        /// Stored by _OpenStateAsync whenever it gets past its closed and boot-mode checks, even
        /// when opening the mode failed. The ResetAsync overloads without an authenticator reuse
        /// it.
        /// </summary>
        public IAuthenticator Authenticator { get; private set; }
        /// <summary>
        /// Holds events raised while the semaphore is held. AccessRelease drains this queue in
        /// order after releasing.
        /// </summary>
        private readonly Queue<ISerialIfDeviceEvent>      pendingEvs = new();

        public ISerialIfDeviceHandler DeviceHandler { get; set; }

        /// <summary>
        /// Built on first read and then cached, so the bracketed mode name reflects Mode only at
        /// that moment; later mode changes do not alter the title.
        /// </summary>
        private Lazy<IString> _Title;
        /// <summary>
        /// Gets the title of the device.
        /// </summary>
        public IString Title => _Title.Value;

        /// <summary>
        /// Determines whether this Device is already disposed.
        /// </summary>
        private bool IsDisposed;
        public event SerialIfDeviceEventHandler DeviceEvent;

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        public string SerialNumber => SerialIf?.SerialNumber ?? "";


        public SerialIfConfig Config { get; }


        /// <summary>
        /// Gets the version of the mode the device is in.
        /// </summary>
        public Maybe<VersionExt> ModeVersion => Mode.Match(t => t.Version);

        /// <summary>
        /// When IsValid is false, the getter returns null and the setter silently ignores the
        /// value.
        /// </summary>
        public IMessageCollector MessageCollector
        {
            get => IsValid ? SerialIf.MessageCollector : null;
            set
            {
                if (!IsValid)
                {
                    return;
                }

                SerialIf.MessageCollector = value;
            }
        }

        [MemberNotNullWhen(true, nameof(MessageCollector))]
        public bool HasMessageCollector => MessageCollector != null;

        /// <summary>
        /// Starts true and is cleared once by _Disconnected; nothing in this class sets it back.
        /// </summary>
        public bool IsConnected { get; private set; } = true;

        public Maybe<SerialIfMode> Mode { get; set; } = Maybe<SerialIfMode>.Nothing;


        /// <summary>
        /// Title is deferred through Lazy, so SerialIf.Title and Mode are read on first access
        /// rather than here.
        /// </summary>
        public SerialIfDevice(SerialIfConfig config, ISerialIf_HAL hal) : base(new SerialIfProtocol(hal,
                                                                                                    config
                                                                                                        .MaxPayloadSize))
        {
            _Title = new Lazy<IString>(() =>
                                       {
                                           var builder = new StringBuilder();
                                           builder.Append(SerialIf.Title);
                                           if (Mode.IsOk)
                                           {
                                               builder.Append($"[{Mode.Value.Name}]");
                                           }

                                           return builder.ToString().ToFixedString();
                                       });
            Config = config;
        }


        /// <summary>
        /// Runs link open, mode switch and mode open under a single hold of the semaphore, so no
        /// other operation can interleave between the steps.
        /// </summary>
        public async Task<Result<SerialIfError>> OpenAsync(SerialIfMode targetMode, IAuthenticator authenticator)
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _OpenAsync(targetMode, authenticator);
            }
            finally
            {
                AccessRelease();
            }
        }

        public async Task<Result<SerialIfError>> OpenAsync()
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _OpenAsync();
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Returns Ok without raising Opened when the link is already open; Opened is raised only
        /// after a successful SerialIf.OpenAsync.
        /// </summary>
        private async Task<Result<SerialIfError>> _OpenAsync()
        {
            if (!IsValid)
            {
                return SerialIfError.IfClosed;
            }

            if (!IsOpen)
            {
                if ((await SerialIf.OpenAsync(Config)).IsError)
                {
                    Logger.WriteLine("Failed to open SerialIf");
                    return SerialIfError.IfFailed;
                }

                OnDeviceStateChanged(DeviceStateEvent.Opened);
            }


            return Result<SerialIfError>.Ok;
        }

        /// <summary>
        /// If switching or opening the mode fails, the link is closed and Mode cleared, raising
        /// ModeChanged then Closed. The CloseAsync result is ignored, and the original mode error
        /// is returned.
        /// </summary>
        private async Task<Result<SerialIfError>> _OpenAsync(SerialIfMode targetMode, IAuthenticator authenticator)
        {
            var res = await _OpenAsync();

            if (res.IsOk)
            {
                res = await _SetStateAsync(targetMode, authenticator);
                if (res.IsError)
                {
                    Logger.WriteLine("Failed to set Target Mode");

                    await SerialIf.CloseAsync();
                    Mode = Maybe<SerialIfMode>.Nothing;
                    OnDeviceStateChanged(DeviceStateEvent.ModeChanged);
                    OnDeviceStateChanged(DeviceStateEvent.Closed);
                }
            }

            return res;
        }

        public async Task<Result<SerialIfError>> SetStateAsync(SerialIfMode targetMode, IAuthenticator authenticator)
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _SetStateAsync(targetMode, authenticator);
            }
            finally
            {
                AccessRelease();
            }
        }

        public async Task<Result<SerialIfError>> SetStateAsync(SerialIfMode targetMode)
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _SetStateAsync(targetMode);
            }
            finally
            {
                AccessRelease();
            }
        }


        /// <summary>
        /// Takes no semaphore; it only checks IsValid and forwards the query.
        /// </summary>
        public async Task<Result<SerialIfOpenState, SerialIfError>> GetModeOpenAsync()
        {
            if (!IsValid)
            {
                return SerialIfError.IfClosed;
            }

            return await SerialIf.ModeGetOpenAsync();
        }

        /// <summary>
        /// The mode-open step runs only when the mode switch succeeded; otherwise the switch error
        /// is returned unchanged.
        /// </summary>
        private async Task<Result<SerialIfError>> _SetStateAsync(SerialIfMode targetMode, IAuthenticator authenticator)
        {
            var res = await _SetStateAsync(targetMode);

            if (res.IsOk)
            {
                res = await _OpenStateAsync(authenticator);
            }

            return res;
        }

        public async Task<Result<SerialIfError>> OpenStateAsync(IAuthenticator authenticator)
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _OpenStateAsync(authenticator);
            }
            finally
            {
                AccessRelease();
            }
        }

        public async Task<Result<SerialIfError>> CloseStateAsync()
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _CloseStateAsync();
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Takes no extra checks beyond IsValid; the device's close result is returned as is.
        /// </summary>
        private async Task<Result<SerialIfError>> _CloseStateAsync()
        {
            if (!IsValid)
            {
                return SerialIfError.IfClosed;
            }

            return await SerialIf.ModeCloseAsync();
        }

        /// <summary>
        /// Opening the mode requires the link to be open.
        /// </summary>
        private async Task<Result<SerialIfError>> _OpenStateAsync(IAuthenticator authenticator)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }

            // In boot mode nothing is opened and Authenticator is left unchanged.
            if (Mode.Equals(SerialIfProtocol.BootMode))
            {
                return Result<SerialIfError>.Ok;
            }

            var res = await SerialIf.ModeOpenAsync(authenticator);

            // A Failed result is treated as a sign the mode may already be open. The state is
            // queried and, if it is open, the mode is closed and opened once more. If the query
            // errors or reports closed, res keeps the original Failed error. Any other error is
            // logged and returned.
            if (res.IsError)
            {
                if (res.Error == SerialIfError.Failed)
                {
                    Logger.WriteLine("Failed to Open Mode opened already");
                    var isOpen = await SerialIf.ModeGetOpenAsync();

                    if (isOpen.IsError)
                    {
                        Logger.WriteLine(MessageType.Error,
                                         $"Failed to open mode after ({isOpen.GetErrorMessage()})???");
                    }
                    else if (isOpen.Value.IsClosed())
                    {
                        Logger.WriteLine(MessageType.Error, "Failed to open mode after but it's not open???");
                    }
                    else
                    {
                        Logger.WriteLine("Mode open is set close an reopen");

                        res = await SerialIf.ModeCloseAsync();

                        if (res.IsError)
                        {
                            Logger.WriteLine(MessageType.Error, $"Failed to reopen can't close({res.GetErrorMessage()})"
                                            );
                        }
                        else
                        {
                            Logger.WriteLine("Reopen close suceeded");
                            res = await SerialIf.ModeOpenAsync(authenticator);

                            if (res.IsError)
                            {
                                Logger.WriteLine(MessageType.Error, $"Failed to reopen can't open after close(({res.GetErrorMessage()})"
                                                );
                            }
                        }
                    }
                }
                else
                {
                    Logger.WriteLine(MessageType.Error, $"Failed to open ({res.GetErrorMessage()})");
                }
            }

            // ModeOpened is raised only for an eventual success, including success on the reopen
            // attempt.
            if (res.IsOk)
            {
                OnDeviceStateChanged(DeviceStateEvent.ModeOpened);
            }

            Authenticator = authenticator;

            return res;
        }

        /// <summary>
        /// Reads the mode version to decide whether a switch is needed. Example: the device reports
        /// the boot version and targetMode is a non-boot mode, so SetModeAsync is sent, the version
        /// is polled again and must equal targetMode.Version. If the device reports a non-boot
        /// version, no switch is attempted and that version must already match the target.
        /// </summary>
        private async Task<Result<SerialIfError>> _SetStateAsync(SerialIfMode targetMode)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }

            var res = await SerialIf.GetModeVersionAsync();

            if (res.IsError)
            {
                Logger.WriteLine(MessageType.Error, $"Failed to Get Mode Version ({res.GetErrorMessage()})");
                return res.Error;
            }

            var version = res.Value;
            Logger.WriteLine($"Got Mode Version {version}");

            if (SerialIfProtocol.BootMode.Version.Equals(version))
            {
                Logger.WriteLine("Identified Boot Mode");

                // While in boot mode, an unset Mode becomes BootMode. It stays BootMode even if
                // the later switch or verification fails.
                var mode = Mode;
                if (mode.IsNothing)
                {
                    Mode = SerialIfProtocol.BootMode;
                }

                if (targetMode.ID != SerialIfProtocol.BootMode.ID)
                {
                    Logger.WriteLine($"Set Target Mode {targetMode}");

                    var setRes = await SerialIf.SetModeAsync(targetMode);

                    if (setRes.IsError)
                    {
                        Logger.WriteLine($"Failed to set mode ({setRes.GetErrorMessage()})");
                        return setRes;
                    }

                    res = await SerialIf.PollModeVersionAsync();

                    if (res.IsError)
                    {
                        Logger.WriteLine(MessageType.Error,
                                         $"Failed to Get Mode Version ({res.GetErrorMessage()})");
                        return res.Error;
                    }

                    version = res.Value;
                }
            }

            // Also catches a boot-mode target being requested while the device reports another
            // mode.
            if (!version.Equals(targetMode.Version))
            {
                Logger.WriteLine(MessageType.Error, "Failed to verify Target Mode");
                return SerialIfError.IfFailed;
            }

            // Mode is assigned before the handler callback. If the callback fails, Mode keeps the
            // new value, IfFailed is returned and no ModeChanged event is raised.
            Mode = targetMode;

            if (DeviceHandler != null)
            {
                if (!await DeviceHandler.ModeChangedAsync())
                {
                    Logger.WriteLine(MessageType.Error, "Mode Changed Callback Failed");
                    return SerialIfError.IfFailed;
                }
            }

            OnDeviceStateChanged(DeviceStateEvent.ModeChanged);

            return Result<SerialIfError>.Ok;
        }

        public async Task<Result<SerialIfError>> CloseAsync()
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _CloseAsync();
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Returns Ok with no events when either this device or the link is already closed. A
        /// failed CTS check or close returns IfClosed and leaves Mode untouched.
        /// </summary>
        public async Task<Result<SerialIfError>> _CloseAsync()
        {
            if (!IsOpen)
            {
                return Result<SerialIfError>.Ok;
            }

            if (!SerialIf.IsOpen)
            {
                return Result<SerialIfError>.Ok;
            }

            if ((await SerialIf.CheckHandleCTSDeassertedAsync()).IsError)
            {
                return SerialIfError.IfClosed;
            }

            if ((await SerialIf.CloseAsync()).IsError)
            {
                return SerialIfError.IfClosed;
            }


            Mode = Maybe<SerialIfMode>.Nothing;
            OnDeviceStateChanged(DeviceStateEvent.ModeChanged);
            OnDeviceStateChanged(DeviceStateEvent.Closed);

            return Result<SerialIfError>.Ok;
        }

        /// <summary>
        /// Synchronous counterpart of CloseAsync, using the blocking semaphore wait.
        /// </summary>
        public Result<SerialIfError> Close()
        {
            if (!AccessGet())
            {
                return SerialIfError.IfAccessFailed;
            }

            try

            {
                return _Close();
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Same steps as _CloseAsync, using the synchronous SerialIf calls.
        /// </summary>
        public Result<SerialIfError> _Close()
        {
            if (!IsOpen)
            {
                return Result<SerialIfError>.Ok;
            }

            if (!SerialIf.IsOpen)
            {
                return Result<SerialIfError>.Ok;
            }

            if (SerialIf.CheckHandleCTSDeasserted().IsError)
            {
                return SerialIfError.IfClosed;
            }

            if (SerialIf.Close().IsError)
            {
                return SerialIfError.IfClosed;
            }

            Mode = Maybe<SerialIfMode>.Nothing;
            OnDeviceStateChanged(DeviceStateEvent.ModeChanged);
            OnDeviceStateChanged(DeviceStateEvent.Closed);

            return Result<SerialIfError>.Ok;
        }

        public async Task<Result<SerialIfError>> ResetAsync(SerialIfMode targetMode, IAuthenticator authenticator,
                                                            bool         force = false)
        {
            if (!await AccessGetAsync())
            {
                return SerialIfError.IfAccessFailed;
            }

            try
            {
                return await _ResetAsync(targetMode, authenticator, force);
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Reuses the authenticator stored by the last mode-open attempt, which may be null if none
        /// was made.
        /// </summary>
        public Task<Result<SerialIfError>> ResetAsync(SerialIfMode targetMode, bool force = false)
        {
            return ResetAsync(targetMode, Authenticator, force);
        }

        /// <summary>
        /// Without force, a device already in targetMode is left alone. Otherwise the device is
        /// reset, the link closed with its result ignored, and the full open path run; the close
        /// raises ModeChanged and Closed before the reopen raises its own events.
        /// </summary>
        private async Task<Result<SerialIfError>> _ResetAsync(SerialIfMode targetMode, IAuthenticator authenticator,
                                                              bool force = false)
        {
            if (SerialIf == null)
            {
                return SerialIfError.IfClosed;
            }

            if (!force)
            {
                if (Mode.Equals(targetMode))
                {
                    return Result<SerialIfError>.Ok;
                }
            }


            var res = await SerialIf.ResetAsync();

            if (res.IsError)
            {
                return res;
            }

            await _CloseAsync();
            return await _OpenAsync(targetMode, authenticator);
        }

        /// <summary>
        /// Always forces a reset, keeping the current mode or falling back to boot mode when none
        /// is set.
        /// </summary>
        public Task<Result<SerialIfError>> ResetAsync(IAuthenticator authenticator)
        {
            return ResetAsync(Mode.ValueOrDefault(SerialIfProtocol.BootMode), authenticator, true);
        }

        public Task<Result<SerialIfError>> ResetAsync(bool force)
        {
            return ResetAsync(Mode.ValueOrDefault(SerialIfProtocol.BootMode), Authenticator, force);
        }

        /// <summary>
        /// Forced reset into the current mode, or boot mode, with the stored authenticator.
        /// </summary>
        public Task<Result<SerialIfError>> ResetAsync()
        {
            return ResetAsync(true);
        }


        /// <summary>
        /// Takes no semaphore, so it can run alongside a locked operation.
        /// </summary>
        public Result<byte[], SerialIfError> GetChallenge()
        {
            if (!IsValid)
            {
                return new Result<byte[], SerialIfError>(SerialIfError.IfClosed);
            }

            return SerialIf.GetChallenge();
        }

        public async Task<Result<byte[], SerialIfError>> GetChallengeAsync()
        {
            if (!IsValid)
            {
                return new Result<byte[], SerialIfError>(SerialIfError.IfClosed);
            }

            return await SerialIf.GetChallengeAsync();
        }

        /// <summary>
        /// Does nothing when called from a finalizer or when the semaphore cannot be had within 500
        /// ms. Otherwise it closes the link, disposes SerialIf once under the IsDisposed guard,
        /// then marks the device disconnected. Events raised here are queued and delivered on
        /// release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (!AccessGet())
            {
                return;
            }

            try
            {
                if (IsOpen)
                {
                    // try to close the link
                    _Close();
                }

                if (!IsDisposed)
                {
                    // Dispose the serial port
                    SerialIf.Dispose();
                    IsDisposed = true;
                }

                _Disconnected();
            }
            finally
            {
                AccessRelease();
            }
        }


        /// <summary>
        /// Async counterpart of Dispose(bool) with the same order of steps and the same timeout
        /// behaviour.
        /// </summary>
        protected override async ValueTask DisposeAsyncCore()
        {
            if (!await AccessGetAsync())
            {
                return;
            }

            try
            {
                if (IsOpen)
                {
                    // try to close the link
                    await _CloseAsync();
                }

                if (!IsDisposed)
                {
                    // Dispose the serial port
                    await SerialIf.DisposeAsync();
                    IsDisposed = true;
                }

                _Disconnected();
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Equality and hash code are both delegated to the base class. The object and interface
        /// overloads cast first, so any object that is not a SerialIfDevice becomes null before
        /// comparison.
        /// </summary>
        public bool Equals(SerialIfDevice other)
        {
            return base.Equals(other);
        }

        public override bool Equals(object other)
        {
            return Equals(other as SerialIfDevice);
        }

        public bool Equals(ISerialIfDevice other)
        {
            return Equals(other as SerialIfDevice);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private void OnDeviceStateChanged(DeviceStateEvent @event)
        {
            OnDeviceEvent(new SerialIfDeviceStateChangedEv(@event));
        }

        /// <summary>
        /// AccessLocked is true whenever any caller holds the semaphore. Queuing until release lets
        /// a handler call back into a public method without waiting out the lock held by the code
        /// that raised the event.
        /// </summary>
        private void OnDeviceEvent(ISerialIfDeviceEvent @event)
        {
            if (AccessLocked)
            {
                pendingEvs.Enqueue(@event);
                return;
            }

            DeviceEvent?.Invoke(this, @event);
        }


        /// <summary>
        /// Lets an outside caller report loss of the device; if the semaphore cannot be taken in
        /// 500 ms, the call does nothing.
        /// </summary>
        public void Disconnected()
        {
            if (!AccessGet())
            {
                return;
            }

            try
            {
                _Disconnected();
            }
            finally
            {
                AccessRelease();
            }
        }

        /// <summary>
        /// Idempotent: only the first call closes the link and raises Disconnected.
        /// </summary>
        private void _Disconnected()
        {
            if (!IsConnected)
            {
                return;
            }

            IsConnected = false;
            SerialIf?.Close();

            OnDeviceStateChanged(DeviceStateEvent.Disconnected);
        }


        /// <summary>
        /// A count of zero means the single slot is taken, whether by the current caller or another
        /// thread.
        /// </summary>
        private bool AccessLocked => __accessSem.CurrentCount == 0;

        private Task<bool> AccessGetAsync()
        {
            return AccessGetAsync(500);
        }

        /// <summary>
        /// WaitAsync yields false on timeout, which callers map to IfAccessFailed.
        /// </summary>
        private async Task<bool> AccessGetAsync(int millisecondsTimeout)
        {
            return await __accessSem.WaitAsync(millisecondsTimeout);
        }

        private bool AccessGet()
        {
            return AccessGet(500);
        }

        /// <summary>
        /// Blocking variant used by the synchronous Close, Dispose and Disconnected paths.
        /// </summary>
        private bool AccessGet(int millisecondsTimeout)
        {
            return __accessSem.Wait(millisecondsTimeout);
        }

        /// <summary>
        /// The queue is copied and cleared before Release, so events queued by the next holder are
        /// not delivered here. The copied events are then invoked in order after release, outside
        /// the lock.
        /// </summary>
        private void AccessRelease()
        {
            ISerialIfDeviceEvent[] evs = null;
            if (pendingEvs.Count != 0)
            {
                evs = pendingEvs.ToArray();
                pendingEvs.Clear();
            }

            __accessSem.Release();

            if (evs != null)
            {
                foreach (var ev in evs)
                {
                    DeviceEvent?.Invoke(this, ev);
                }
            }
        }
    }
}
