using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using DRAVANOR.Cryptography;
using DRAVANOR.GUI;
using DRAVANOR.Logging;
using MessageType = DRAVANOR.Logging.MessageType;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class provides a view model for collection changed events
    /// i.e. add and remove operations that will be reproduced in the
    /// <see cref="ObservableCollection{T}"/> of <see cref="DeviceVM"/>.
    /// </summary>
    /// <remarks>
    /// The primary application for this class is the automatic connection
    /// to the first device that was detected.
    /// </remarks>
    public abstract class SerialIfDeviceCollectionHandlerViewModel
        : ViewModelBase
        , ISerialIfDeviceViewModelProvider
        , ISerialIfDeviceProvider
        , ISerialIfDeviceEventProvider
        , IDisposable
    {
        public SerialIfDeviceCollectionHandlerViewModel(
            SerialIfDeviceCollectorViewModel collector)
        {
            Collector = collector;
            Collector.CollectionChanged += Collector_CollectionChanged;
        }

        #region CollectionChanged

        /// <summary>
        /// Invoked if one or multiple devices were added or removed.
        /// </summary>
        /// <param name="added">the new devices</param>
        /// <param name="removed">the removed devices</param>
        private void Collector_CollectionChanged(
            System.Collections.Generic.IEnumerable<SerialIfDeviceViewModel> added,
            System.Collections.Generic.IEnumerable<SerialIfDeviceViewModel> removed)
        {
            // A removed selected device is deselected first, so the next device can take its place.
            if (HasDevice && removed != null && removed.Contains(DeviceVM))
            {
                DeviceVM = null;
            }

            // Selection happens only when nothing is selected, so a later device arriving never
            // replaces the current one; the first entry of Devices becomes the default.
            if (IsValid
                && Devices.Count > 0
                && !HasDevice)
            {
                DeviceVM = Devices[0];
            }
            else if (Devices == null || Devices.Count == 0)
            {
                DeviceVM = null;
            }

            OnPropertyChanged(nameof(IsSelectable));
            OnPropertyChanged(nameof(HasMoreThanOneDeviceSelectable));
            OnPropertyChanged(nameof(Devices));
        }

        #endregion

        #region SelectedDevice

        /// <summary>
        /// The selected device or <c>null</c>, if no selected device exists.
        /// </summary>
        private SerialIfDeviceViewModel deviceVM;

        /// <summary>
        /// <c>true</c> if this instance has a selected device.
        /// </summary>
        [MemberNotNullWhen(returnValue: true, nameof(DeviceVM), nameof(Device))]
        public bool HasDevice => DeviceVM != null;

        /// <summary>
        /// <c>true</c> if the selected device is connected.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(Device))]
        public bool IsConnected => HasDevice && Device.IsConnected;

        /// <summary>
        /// <c>true</c> if this collection has a device that is open.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Device))]
        public bool IsOpen => ((SerialIfDeviceBaseProto)Device)?.IsOpen ?? false;

        /// <summary>
        /// The device or <c>null</c> if no device is selected.
        /// <para>
        /// The returned device is guaranted to be <c>non-null</c> and
        /// the device is connected or was connected when <see cref="HasDevice"/>
        /// returns <c>true</c>.
        /// </para>
        /// </summary>
        public SerialIfDeviceViewModel DeviceVM
        {
            get => deviceVM;
            set
            {
                // The old device is told it is deselected and unsubscribed before the field
                // changes, because afterwards Device already refers to the new selection and the
                // old handler could not be removed; this holds for a disconnected device too.
                if (HasDevice)
                {
                    OnSelectedDevice_Event(new SerialIfCollectionHandlerEvent(false));
                    Device.DeviceEvent -= SelectedDevice_Event;
                }

                _ = SetProperty(ref deviceVM, value);

                // Subscription happens only after SetProperty, so the selected event and any later
                // device events are raised with the new Device as sender.
                if (HasDevice && Device.IsValid)
                {
                    Device.DeviceEvent += SelectedDevice_Event;
                    OnSelectedDevice_Event(new SerialIfCollectionHandlerEvent(true));
                }

                // SelectedDeviceChanged runs on every assignment, even when the same value or null
                // is assigned, so overrides must tolerate repeated calls.
                SelectedDeviceChanged();
                OnPropertyChanged(nameof(HasDevice));
                OnPropertyChanged(nameof(Device));
                OnPropertyChanged(nameof(IsConnected));
                OnPropertyChanged(nameof(IsOpen));
                OnCanExecuteChanged();
            }
        }

        /// <inheritdoc cref="ISerialIfDeviceProvider.Device"/>
        public SerialIfDevice Device => HasDevice ? DeviceVM.Model : null;

        /// <summary>
        /// Implements the change of the current selected device. It will be
        /// invoked from the setter of <see cref="DeviceVM"/> whenever a value
        /// is assigned. If the new device is null it means, that no device
        /// is selected.
        /// </summary>
        protected abstract void SelectedDeviceChanged();

        #endregion

        #region SerialIfDeviceCollection

        /// <inheritdoc cref="ISerialIfDeviceProvider.IsActive"/>
        public bool IsActive => Collector?.IsActive ?? false;

        /// <summary>
        /// <c>true</c> if this instance has a device manager.
        /// </summary>
        [MemberNotNullWhen(returnValue: true,
                           nameof(Collector), nameof(Devices))]
        public bool IsValid => Collector != null;

        /// <summary>
        /// The authenticator that is going to be used to authenticate this
        /// device instance. The default value is <c>null</c>.
        /// </summary>
        public IAuthenticator Authenticator { get; set; } = null;

        /// <summary>
        /// Determines if the device if selectable. The devices in the collection
        /// is selectable if the collection has at least one device and is not open.
        /// </summary>
        public bool IsSelectable => (Collector?.HasDevice ?? false) && !IsOpen;

        /// <summary>
        /// Determines if the collection has more than one selectable device.
        /// </summary>
        public bool HasMoreThanOneDeviceSelectable => IsSelectable && Devices?.Count > 1;

        /// <summary>
        /// The <see cref="ObservableCollection{T}"/> with the available
        /// <see cref="SerialIfDeviceViewModel"/> instances.
        /// </summary>
        public ObservableCollection<SerialIfDeviceViewModel> Devices
            => IsValid ? Collector.Devices : null;

        /// <summary>
        /// The managed <see cref="SerialIfDeviceCollectorViewModel"/> instance.
        /// </summary>
        public SerialIfDeviceCollectorViewModel Collector { get; private set; }

        /// <summary>
        /// Starts the managed collector, see
        /// <see cref="SerialIfDeviceCollectorViewModel.Start"/>.
        /// </summary>
        public void Start() => Collector?.Start();

        /// <summary>
        /// Stops the managed collector, see
        /// <see cref="SerialIfDeviceCollectorViewModel.Stop"/>.
        /// </summary>
        public void Stop() => Collector?.Stop();

        #endregion

        #region Device Open/Close

        /// <summary>
        /// Closes the selected <see cref="Device"/> asynchronously.
        /// </summary>
        /// <returns><inheritdoc cref="SerialIfDevice.CloseAsync" path="/returns"/>
        /// </returns>
        protected async Task<Result<SerialIfError>> CloseDeviceAsync()
        {
            return HasDevice && Device.IsConnected
                ? await Device.CloseAsync()
                : Result<SerialIfError>.FromError(SerialIfError.NotOpen);
        }

        /// <summary>
        /// The target mode for the next <see cref="OpenDeviceAsync"/> operation.<br></br>
        /// The recommended default value is <see cref="SerialIfProtocol.BootMode"/>.
        /// </summary>
        public SerialIfMode TargetMode { get; set; } = SerialIfProtocol.BootMode;

        /// <summary>
        /// Opens the selected <see cref="Device"/> asynchronously and sets the
        /// requested operation mode <see cref="TargetMode"/>.
        /// </summary>
        /// <returns>
        /// a  <see cref="Task{TResult}"/> representing the asynchronous operation
        /// with <c>TResult = <see cref="Result{T}"/></c> of <see cref="SerialIfError"/>
        /// </returns>
        protected async virtual Task<Result<SerialIfError>> OpenDeviceAsync()
        {
            // NotOpen is reused here for "no connected device", so callers cannot tell it apart
            // from a device-side NotOpen.
            if (!HasDevice || !Device.IsConnected)
            {
                return Result<SerialIfError>.FromError(SerialIfError.NotOpen);
            }

            Result<SerialIfError> result =
                await Device.OpenAsync(TargetMode, Authenticator);

            // NotOpen from OpenAsync is logged as a failed mode switch and every other error as a
            // failed open; the result is returned unchanged in both cases.
            if (result.IsError)
            {
                if (result.Error != SerialIfError.NotOpen)
                {
                    Logger.WriteLine(
                        MessageType.Error,
                        $"Failed to open Device({Errors.GetErrorMessage(result)})");
                }
                else
                {
                    Logger.WriteLine(
                        MessageType.Error,
                        $"Failed to set Target Mode({Errors.GetErrorMessage(result)})");
                }
            }

            return result;
        }

        #endregion

        #region SelectedDevice_Event

        /// <summary>
        /// The event that will be triggered if the handler handles a selected
        /// event.
        /// </summary>
        public event SerialIfDeviceEventHandler DeviceEvent = null;

        /// <summary>
        /// The entry point for the <see cref="DeviceEvent"/>. This member will
        /// be triggered if <see cref="Device"/> is valid and triggers an event.
        /// </summary>
        /// <param name="event"></param>
        private void OnSelectedDevice_Event(ISerialIfDeviceEvent @event)
        {
            if (!HasDevice)
            {
                return;
            }

            DeviceEvent?.Invoke(Device, @event);
        }

        /// <summary>
        /// The method that is registered to the <see cref="SerialIfDevice.DeviceEvent"/>
        /// of the current selected <see cref="Device"/>.
        /// </summary>
        /// <param name="device">the device that triggered the event</param>
        /// <param name="event">the triggered event</param>
        private void SelectedDevice_Event(SerialIfDevice device, ISerialIfDeviceEvent @event)
        {
            // Events from a device that is no longer selected are dropped, since an unsubscribe
            // may race with events already queued by the device.
            if (!HasDevice || !ReferenceEquals(device, Device))
            {
                return;
            }

            OnSelectedDevice_Event(@event);

            if (@event is SerialIfDeviceStateChangedEv deviceStateChangedEv)
            {
                switch (deviceStateChangedEv.Event)
                {
                    // Connected, Opened and Disconnected refresh IsConnected and then IsOpen. Closed
                    // refreshes only IsOpen. Any other state returns without raising either.
                    case DeviceStateEvent.Connected:
                    case DeviceStateEvent.Opened:
                    case DeviceStateEvent.Disconnected:
                        OnPropertyChanged(nameof(IsConnected));
                        break;
                    case DeviceStateEvent.Closed:
                        break;
                    default:
                        return;
                }

                OnPropertyChanged(nameof(IsOpen));
                // Selectability follows the open state.
                OnPropertyChanged(nameof(IsSelectable));
                OnPropertyChanged(nameof(HasMoreThanOneDeviceSelectable));
            }
        }

        #endregion

        #region Dispose

        /// <inheritdoc cref="IDisposable.Dispose()"/>
        public void Dispose()
        {
            // Clearing the selection first sends the deselect event while Device is still
            // reachable and removes the handler from the device.
            if (HasDevice)
            {
                DeviceVM = null; // Unregisters from "Device.DeviceEvent"
            }

            // The collector's handler is removed before disposing it, so no late collection change
            // can reselect a device on a disposed handler.
            if (Collector != null)
            {
                Collector.CollectionChanged -= Collector_CollectionChanged;
                Collector.Dispose();
                Collector = null;
            }
        }

        #endregion
    }
}
