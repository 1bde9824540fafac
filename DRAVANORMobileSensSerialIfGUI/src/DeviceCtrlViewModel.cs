#nullable enable

using System;
using System.Diagnostics.CodeAnalysis;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A view model class for controls of a MobileSens device.<br/>
    /// Is able to check the <see cref="MobileSensViewModel"/> of a <see cref="IMobileSensViewModelProvider"/>
    /// for its state to provide interfaces to control the view based on the state of the device.
    /// </summary>
    public abstract class DeviceCtrlViewModel : ViewModelBase, ICanExecuteChangedSource, IDisposable, IMobileSensDeviceEventProvider, IMobileSensViewModelProvider
    {
        /// <inheritdoc cref="DeviceCtrlViewModel"/>
        /// <param name="deviceVMProvider">The provider for the <see cref="MobileSensViewModel"/>.</param>
        public DeviceCtrlViewModel(IMobileSensViewModelProvider deviceVMProvider)
        {
            // The provider must be assigned before subscribing, since the event accessors below
            // forward to it.
            DeviceVMProvider = deviceVMProvider;
            // This subscription is released only in Dispose; without a Dispose call the provider
            // keeps this view model alive.
            DeviceVMProvider.DeviceEvent += DeviceVMProvider_DeviceStateChanged!;
        }

        /// <summary>
        /// Raised when the <see cref="MobileSensViewModel"/> of the <see cref="DeviceVMProvider"/> Raises the
        /// <see cref="ISerialIfDeviceHandler.DeviceEvent"/>.
        /// </summary>
        public event MobileSensDeviceEventHandler? DeviceEvent
        {
            // Handlers are attached directly to the provider, so they stay attached after this
            // view model is disposed unless removed by the caller.
            add => DeviceVMProvider.DeviceEvent += value;

            remove => DeviceVMProvider.DeviceEvent -= value;
        }

        /// <summary>
        /// The <see cref="IMobileSensViewModelProvider"/> to provide the <see cref="MobileSensViewModel"/>.
        /// </summary>
        protected IMobileSensViewModelProvider DeviceVMProvider { get; }


        /// <summary>
        /// Is <see langword="true"/> when the the <see cref="DeviceCtrlViewModel"/> is valid.
        /// Otherwise it is <see langword="false"/>.<br/>
        /// Is the base only true when the ViewModel is not disposed.
        /// </summary>
        public bool IsValid => !IsDisposed;

        /// <summary>
        /// Is <see langword="true"/> when the ViewModel has a <see cref="DeviceVMProvider"/>.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool HasDevice => IsValid && DeviceVMProvider.HasDevice;

        /// <summary>
        /// Is <see langword="true"/> when this ViewModel has a device and the device is connected.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsConnected => HasDevice && DeviceVM.IsConnected;

        /// <summary>
        /// Is <see langword="true"/> when the device is connected and the device is opened. Otherwise it is <see langword="false"/>.
        /// </summary>
        /// <seealso cref="SerialIfOpenState.IsOpen"/>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsOpen => IsConnected && DeviceVM.IsOpen;

        /// <summary>
        /// Is <see langword="true"/> when the device is connected and the device is opened as a service.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        /// <seealso cref="SerialIfOpenState.IsOpen"/>
        public bool IsOpenService => IsConnected && DeviceVM.IsOpen && DeviceVM.Mode == MobileSensMode.Service;

        /// <summary>
        /// Is <see langword="true"/> when the device is connected and the device is opened as a bootloader.
        /// Otherwise it is <see langword="false"/>.
        /// </summary>
        /// <seealso cref="SerialIfOpenState.IsOpen"/>
        public bool IsOpenBoot => IsConnected && DeviceVM.IsOpen && DeviceVM.Mode == MobileSensMode.Boot;

        /// <summary>
        /// A <see cref="MobileSensViewModel"/> of the <see cref="IMobileSensViewModelProvider"/>, which is managing the ViewModels.<br/>
        /// Might be <see langword="null"/>.
        /// </summary>
        public MobileSensViewModel? DeviceVM => DeviceVMProvider.DeviceVM;

        /// <summary>
        /// The <see cref="MobileSensMode"/> of the <see cref="DeviceVM"/>, when <see cref="IsConnected"/> is <see langword="true"/>.
        /// Otherwise it is <see langword="null"/>.<br/>
        /// <b>Warning:</b> Getting the mode for a connected device is a blocking operation.
        /// </summary>
        public MobileSensMode? Mode => IsConnected ? DeviceVM.Mode : null;

        /// <summary>
        /// The <see cref="IDeviceTaskHandler"/> of the ViewModel <see cref="IMobileSensViewModelProvider"/>, which is managing the device and the ViewModels.<br/>
        /// Might be <see langword="null"/>
        /// </summary>
        public IDeviceTaskHandler? TaskHandler => DeviceVMProvider.TaskHandler;

        /// <summary>
        /// Repeated calls are harmless; only the first unsubscribes from the provider.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                // Setting the flag first makes IsValid and every derived state report false from
                // here on.
                IsDisposed = true;
                DeviceVMProvider.DeviceEvent -= DeviceVMProvider_DeviceStateChanged!;
            }
        }

        /// <summary>
        /// Only state changes refresh the bindings; all other device events are ignored here.
        /// </summary>
        protected virtual void DeviceVMProvider_DeviceStateChanged(MobileSens device, ISerialIfDeviceEvent @event)
        {
            if (@event is not SerialIfDeviceStateChangedEv)
            {
                return;
            }
            // "Device" is raised by name because no member of that name exists in this class;
            // bindings to it are refreshed all the same.
            OnPropertyChanged("Device");
            OnPropertyChanged(nameof(IsOpen));
            OnPropertyChanged(nameof(IsOpenService));
            OnPropertyChanged(nameof(IsOpenBoot));
            OnPropertyChanged(nameof(IsValid));
            // Commands bound through this source re-query CanExecute after the open state may have
            // changed.
            OnCanExecuteChanged();
        }

        private bool IsDisposed;
    }
}
