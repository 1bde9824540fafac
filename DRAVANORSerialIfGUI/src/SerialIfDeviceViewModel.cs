using DRAVANOR.GUI;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// The view model for the serial device.
    /// </summary>
    public sealed class SerialIfDeviceViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Indicates whether this instance has been disposed, i.e., <see cref="Dispose"/> has been called.
        /// </summary>
        private bool IsDisposed = false;

        /// <summary>
        /// The device model.
        /// </summary>
        [JetBrains.Annotations.NotNull]
        public SerialIfDevice Model { get; }

        /// <summary>
        /// Indicates whether the device is valid.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Model))]
        public bool IsValid => Model != null;

        /// <summary>
        /// Indicates whether the device is open.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Model))]
        public bool IsOpen => IsConnected && Model.IsOpen;

        /// <summary>
        /// Indicates whether the device is connected.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Model))]
        public bool IsConnected => IsValid && Model.IsConnected;

        /// <summary>
        /// Creates a new device view model from the supplied <paramref name="model"/>.
        /// </summary>
        /// <param name="model">the device model</param>
        public SerialIfDeviceViewModel([JetBrains.Annotations.NotNull] SerialIfDevice model)
        {
            Model = model;
            Model.DeviceEvent += Model_DeviceEvent;
        }

        #region MVVM Interface

        /// <summary>
        /// The title is the model's title.
        /// </summary>
        public IString Title => Model.Title;

        #endregion

        #region Event Handling

        /// <summary>
        /// Handles the device state changed events.
        /// </summary>
        /// <param name="device">the serial device model</param>
        /// <param name="event">the event</param>
        private void Model_DeviceEvent(SerialIfDevice device, ISerialIfDeviceEvent @event)
        {
            // Only state change events are handled here; any other device event raises no property
            // change.
            if (@event is SerialIfDeviceStateChangedEv devEv)
            {
                switch (devEv.Event)
                {
                    // A connect or disconnect alters IsConnected, and IsOpen is derived from it,
                    // so both are raised.
                    case DeviceStateEvent.Connected:
                    case DeviceStateEvent.Disconnected:
                        OnPropertyChanged(nameof(IsConnected));
                        OnPropertyChanged(nameof(IsOpen));
                        break;

                    // Opening or closing alters only the open state of the model.
                    case DeviceStateEvent.Opened:
                    case DeviceStateEvent.Closed:
                        OnPropertyChanged(nameof(IsOpen));
                        break;
                }

                // The title is raised for every state change, including the unlisted ones, as it
                // may reflect the device state.
                OnPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disconnects the device and all incoming events.
        /// </summary>
        public void Dispose()
        {
            // A second call returns here, so the handler is never removed twice.
            if (IsDisposed)
            {
                return;
            }

            // Unsubscribing stops the model from calling back into this view model after disposal;
            // the model itself is not closed or disconnected.
            Model.DeviceEvent -= Model_DeviceEvent;

            IsDisposed = true;
        }

        #endregion
    }
}
