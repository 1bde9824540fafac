#nullable enable

using System;
using System.Diagnostics.CodeAnalysis;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Base of an asynchronous dialog on the selected device of a <see cref="IMobileSensViewModelProvider"/>: the
    /// dialog form of <see cref="DeviceCtrlViewModel"/>. It is itself a provider (of the same device),
    /// so its device commands can take it as their source.
    /// </summary>
    public abstract class DeviceCtrlAsyncDialogViewModel : DlgViewModelAsync, IDisposable, IMobileSensViewModelProvider
    {
        protected DeviceCtrlAsyncDialogViewModel(IMobileSensViewModelProvider deviceVMProvider)
        {
            DeviceVMProvider = deviceVMProvider;
            // Released in Dispose.
            DeviceVMProvider.DeviceEvent += DeviceVMProvider_DeviceStateChanged;
        }

        /// <summary>
        /// The provider of the device view model.
        /// </summary>
        protected IMobileSensViewModelProvider DeviceVMProvider { get; }

        /// <summary>
        /// Raised with the device events of the provider.
        /// </summary>
        public event MobileSensDeviceEventHandler DeviceEvent
        {
            add => DeviceVMProvider.DeviceEvent += value;
            remove => DeviceVMProvider.DeviceEvent -= value;
        }

        /// <summary>
        /// True until the dialog view model is disposed.
        /// </summary>
        public bool IsValid => !IsDisposed;

        /// <inheritdoc/>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool HasDevice => IsValid && DeviceVMProvider.HasDevice;

        /// <summary>
        /// True while the selected device is still on the bus.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsConnected => HasDevice && DeviceVM.IsConnected;

        /// <summary>
        /// True while the selected device is connected and open.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsOpen => IsConnected && DeviceVM.IsOpen;

        /// <summary>
        /// True while the selected device is open in service mode (the application commands).
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM), nameof(TaskHandler))]
        public bool IsService => IsOpen && DeviceVM.IsService;

        /// <inheritdoc/>
        public MobileSensViewModel? DeviceVM => DeviceVMProvider.DeviceVM;

        /// <inheritdoc/>
        public IDeviceTaskHandler? TaskHandler => DeviceVMProvider.TaskHandler;

        /// <summary>
        /// On a state change of the device the state properties and the commands are refreshed.
        /// </summary>
        protected virtual void DeviceVMProvider_DeviceStateChanged(MobileSens device, ISerialIfDeviceEvent @event)
        {
            if (@event is not SerialIfDeviceStateChangedEv)
            {
                return;
            }
            OnPropertiesChanged(nameof(DeviceVM), nameof(IsConnected), nameof(IsOpen), nameof(IsService), nameof(IsValid));
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Repeated calls are harmless; only the first unsubscribes from the provider.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                DeviceVMProvider.DeviceEvent -= DeviceVMProvider_DeviceStateChanged;
            }
        }

        private bool IsDisposed;
    }
}
