using System;
using System.Runtime.CompilerServices;
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.Plot.GUI.settings;
using DRAVANOR.SerialIf.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Implements the <see cref="ViewModelBase"/> for <see cref="MobileSens"/>.
    /// </summary>
    public class MobileSensViewModel
        : ViewModelBase
        , IMobileSensDeviceEventProvider
        , IDisposable
        , IMobileSenseDeviceHandler
        , IEquatable<MobileSens>
    {
        /// <summary>
        /// Device handler that can be used to define device tasks
        /// that are executed in a separate thread.
        /// </summary>
        public DeviceTaskHandler TaskHandler { get; }

        /// <summary>
        /// Gets the Mobile Sens Model.
        /// </summary>
        public MobileSens Model { get; }

        /// <summary>
        /// Gets the view model for execute commands in the Serial Interface.
        /// </summary>
        public SerialIfDeviceViewModel SerialIf { get; private set; }

        /// <summary>
        /// Gets whether the device is currently open or not.
        /// Is false when closed.
        /// </summary>
        public bool IsOpen => IsConnected && Model.IsOpen;

        /// <summary>
        /// <inheritdoc/>
        /// Can be used to check if the model is a valid.
        /// </summary>
        public bool IsValid { get; private set; } = true;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool IsConnected => IsValid && Model.IsConnected;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool IsService => Model.IsService;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool IsUpdater => Model.IsUpdater;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public uint MaxPayloadSize => Model.MaxPayloadSize;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public IString Title => Model.Title;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public IBrand Brand => Model.Brand;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public MobileSensMode? Mode
        {
            get
            {
                // Once disposed the view model reports no mode at all rather than reading a model
                // that has already been disposed.
                if (!IsValid)
                    return null;

                return MobileSensModeHelpers.GetMobileSensMode(Model.Mode);
            }
        }

        /// <summary>
        /// Creates a new view-model for a <see cref="MobileSens"/> Device.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <exception cref="ArgumentException">
        /// Is thrown when the given model is invalid.
        /// </exception>
        public MobileSensViewModel(MobileSens model)
        {
            // Model is assigned before the validity check, so Equals and the forwarding properties
            // still have a model even while the exception is thrown.
            Model = model;
            if (!model.IsValid)
                throw new ArgumentException("Invalid Mobile Sens");

            // The task handler and serial view model are created only for a valid model, because
            // an invalid one throws first.
            TaskHandler = new DeviceTaskHandler(Model);
            // A titled job reports to a progress dialog shown while it runs.
            TaskHandler.ActionGroupFactory = ActionDialogViewModel.Show;
            SerialIf = new SerialIfDeviceViewModel(model.SerialIfDevice);
            // SerialIf raises its state on every device state change; the mode is read again then.
            SerialIf.PropertyChanged += (_, _) => OnPropertyChanged(nameof(Mode));
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public event MobileSensDeviceEventHandler DeviceEvent
        {
            add
            {
                // After Dispose, subscriptions are silently dropped instead of being attached to a
                // disposed model.
                if (!IsValid)
                    return;

                Model.DeviceEvent += value;
            }
            remove
            {
                // Removal is skipped after Dispose as well, so handlers still attached to the
                // model at that point stay attached.
                if (!IsValid)
                    return;

                Model.DeviceEvent -= value;
            }
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void Dispose()
        {
            // IsValid acts as the disposed flag, so a second Dispose call does nothing.
            if (IsValid)
            {
                // Running tasks are aborted before the model is disposed, so no device task
                // touches a disposed model.
                TaskHandler.Abort();
                Model.Dispose();
                IsValid = false;
            }
        }

        /// <inheritdoc cref="IEquatable{T}.Equals(T?)"/>
        /// <seealso cref="Equals"/>
        public bool Equals(MobileSens? other)
        {
            // Equality compares the wrapped model with a MobileSens, not with another view model.
            return Model.Equals(other);
        }
    }
}
