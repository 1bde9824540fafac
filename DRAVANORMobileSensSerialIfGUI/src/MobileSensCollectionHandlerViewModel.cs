#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.SerialIf;
using DRAVANOR.SerialIf.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// The base class for ViewModels, which modify a selected <see cref="MobileSensViewModel"/>.<br/>
    /// The Class provides an <see cref="MobileSensCollectorViewModel"/>, which collects and manages the <see cref="MobileSensViewModel"/>
    /// and a <see cref="DeviceVM">SelectedDevice</see>.
    /// </summary>
    public abstract class MobileSensCollectionHandlerViewModel : ViewModelBase, IDisposable, ICanExecuteChangedSource, IDeviceTaskHandlerProvider, IMobileSensViewModelProvider, IMobileSensDeviceEventProvider
    {
        /// <summary>
        /// Is called when the <see cref="SelectedDevice"/> changes.
        /// </summary>
        protected abstract void SelectedDeviceChanged();

        /// <inheritdoc cref="IMobileSensOpenCloseHandler"/>
        protected readonly IMobileSensOpenCloseHandler OpenCloseHandler;

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel has a <see cref="DeviceViewModel.DeviceVM">SelectedDevice</see>.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool HasDevice => DeviceVM is not null;

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel is valid and has a <see cref="DeviceViewModel.DeviceVM">SelectedDevice</see>
        /// and the device is <see cref="MobileSensViewModel.IsConnected">SerialIfDevice.IsConnected</see>.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsConnected => HasDevice && DeviceVM.IsConnected;

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel is valid and has a <see cref="DeviceViewModel.DeviceVM">SelectedDevice</see>
        /// and the device is <see cref="MobileSensViewModel.IsOpen">SerialIfDevice.IsOpen</see>.<br/>
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsOpen => HasDevice && DeviceVM.IsOpen;

        /// <inheritdoc cref="DeviceViewModel.DeviceVM"/>
        public MobileSensViewModel? DeviceVM
        {
            // The setter moves the event subscription from the old selection to the new one.
            get => deviceVM;
            set
            {
                // Any selected device is subscribed, connected or not, so its state events (also
                // the connect and disconnect) reach this view model.
                if (HasDevice)
                {
                    DeviceVM.DeviceEvent -= SelectedDevice_Event!;
                }
                // SetProperty must run between unsubscribe and subscribe so each check sees the
                // right device.
                SetProperty(ref deviceVM, value);
                if (HasDevice)
                {
                    DeviceVM.DeviceEvent += SelectedDevice_Event!;
                }
                // Derived classes run here before the state properties are raised, so they read
                // the new selection already.
                SelectedDeviceChanged();
                OnPropertyChanged(nameof(HasDevice));
                OnPropertyChanged("Device");
                OnPropertyChanged(nameof(IsConnected));
                OnPropertyChanged(nameof(IsOpen));
            }
        }
        private MobileSensViewModel? deviceVM;

        /// <inheritdoc/>
        public IDeviceTaskHandler? TaskHandler => DeviceVM?.TaskHandler;

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel is valid.
        /// Otherwise it is <see langword="false"/>
        /// </summary>
        [MemberNotNullWhen(true, nameof(Collector), nameof(Devices))]
        public bool IsValid => Collector is not null;

        /// <summary>
        /// Is <see langword="true"/> when the <see cref="Collector"/> has a device and the device is not open.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        /// <seealso cref="MobileSensViewModel.IsOpen">SerialIfDevice.IsOpen</seealso>
        public bool IsSelectable => Collector?.HasDevice is true && !IsOpen;

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel <see cref="IsSelectable"/>
        /// and contains at least two ViewModels of <see cref="Devices"/>.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        public bool HasMoreThanOneDeviceSelectable => IsSelectable && Devices?.Count > 1;

        /// <inheritdoc cref="MobileSensCollectorViewModel.Devices"/>
        public ObservableCollection<MobileSensViewModel>? Devices => Collector?.Devices;

        /// <summary>
        /// A collection of all connected <see cref="MobileSensDevice"/>.
        /// </summary>
        public MobileSensCollectorViewModel? Collector { get; private set; }

        /// <summary>
        /// Raised when the <see cref="MobileSensViewModel"/>(<see cref="DeviceVM"/>) Raises the
        /// <see cref="ISerialIfDeviceHandler.DeviceEvent"/>.
        /// </summary>
        public event MobileSensDeviceEventHandler? DeviceEvent;

        /// <inheritdoc cref="MobileSensCollectionHandlerViewModel"/>
        /// <param name="collector">The <see cref="MobileSensCollectorViewModel"/> to collect and manage all <see cref="MobileSensViewModel"/>s.</param>
        /// <param name="openCloseHandler">A <see cref="IMobileSensOpenCloseHandler"/> to customize the open and close methods of the <see cref="DeviceVM"/></param>
        public MobileSensCollectionHandlerViewModel(MobileSensCollectorViewModel collector, IMobileSensOpenCloseHandler openCloseHandler)
        {
            // The handler is stored before the collector event is attached, so callbacks never see
            // it unset.
            OpenCloseHandler = openCloseHandler;
            Collector = collector;
            Collector.CollectionChanged += Collector_CollectionChanged;
        }
        /// <inheritdoc cref="MobileSensCollectionHandlerViewModel(MobileSensCollectorViewModel, IMobileSensOpenCloseHandler)"/>
        /// <remarks>the <see cref="MobileSensOpenCloseHandler.Default"/> is used.</remarks>
        public MobileSensCollectionHandlerViewModel(MobileSensCollectorViewModel collector) : this(collector, MobileSensOpenCloseHandler.Default) { }

        /// <summary>
        /// Starts the <see cref="MobileSensCollectorViewModel"/>.
        /// </summary>
        /// <seealso cref="MobileSensCollectorViewModel.Start"/>
        public void Start()
        {
            Collector?.Start();
        }

        /// <summary>
        /// Stops the <see cref="MobileSensCollectorViewModel"/>.
        /// </summary>
        /// <seealso cref="MobileSensCollectorViewModel.Stop"/>
        public void Stop()
        {
            Collector?.Stop();
        }

        /// <summary>
        /// An empty selection picks the first device when one appears; an existing selection is
        /// kept even if other devices change.
        /// </summary>
        private void Collector_CollectionChanged(IEnumerable<MobileSensViewModel> added, IEnumerable<MobileSensViewModel> removed)
        {
            // A selection whose device was removed is dropped first (its view model is disposed),
            // so the next remaining device is selected.
            if (HasDevice && removed.Contains(DeviceVM))
            {
                DeviceVM = null;
            }
            if (IsValid && Devices.Count > 0 && !HasDevice)
            {
                DeviceVM = Devices[0];
            }
            else if (Devices is null || Devices.Count == 0)
            {
                DeviceVM = null;
            }
            OnPropertyChanged(nameof(IsSelectable));
            OnPropertyChanged(nameof(HasMoreThanOneDeviceSelectable));
            OnPropertyChanged(nameof(Devices));
        }

        /// <summary>
        /// An <see langword="async"/> delegate, which opens the <see cref="DeviceVM">SelectedDevice</see>.
        /// </summary>
        /// <returns>A <see cref="Task"/> to handle the operation, which resolves to
        /// a <see cref="Result{TError}"/><see cref="SerialIfError"/>, which describes the result of the operation.</returns>
        protected virtual async Task<Result<SerialIfError>> OpenDeviceAsync()
        {
            if (!IsConnected)
            {
                return SerialIfError.NoDevice;
            }
            if (IsOpen)
            {// Device is already open
                return Result<SerialIfError>.Ok;
            }
            if (TaskHandler is null)
            {// No valid TaskHandler
                return SerialIfError.NotAvailable;
            }
            // The open runs inside the task handler so it is serialized with other device tasks;
            // the token is not passed on.
            return await TaskHandler.Execute((device, token) => OpenCloseHandler.OpenAsync(device));
        }

        private void SelectedDevice_Event(MobileSens device, ISerialIfDeviceEvent @event)
        {
            // Events from devices other than the current selection are dropped.
            if (!HasDevice || !DeviceVM.Equals(device))
            {// no device or device is not the selection
                return;
            }
            // Every event of the selected device is forwarded, before the state filter below.
            DeviceEvent?.Invoke(device, @event);
            if (@event is not SerialIfDeviceStateChangedEv)
            {
                return;
            }
            // Connected and Disconnected refresh IsConnected and IsOpen; the open and mode events
            // only IsOpen.
            switch ((@event as SerialIfDeviceStateChangedEv)!.Event)
            {
                case DeviceStateEvent.Connected:
                case DeviceStateEvent.Disconnected:
                    OnPropertyChanged(nameof(IsConnected));
                    break;
                case DeviceStateEvent.Closed:
                case DeviceStateEvent.Opened:
                case DeviceStateEvent.ModeChanged:
                case DeviceStateEvent.ModeOpened:
                    break;
                default:
                    return;
            }
            OnPropertyChanged(nameof(IsOpen));
        }

        /// <summary>
        /// Clearing the selection first unsubscribes from the device event through the setter.
        /// </summary>
        public void Dispose()
        {
            if (HasDevice)
            {
                DeviceVM = null;
            }
            if (Collector is not null)
            {
                // Unsubscribing before disposing keeps the collector's final removal notification
                // from reaching this handler.
                Collector.CollectionChanged -= Collector_CollectionChanged;
                Collector.Dispose();
                Collector = null;
            }
        }
    }
}
