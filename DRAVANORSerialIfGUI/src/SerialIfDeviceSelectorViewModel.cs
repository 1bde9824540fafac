using JetBrains.Annotations;
using DRAVANOR.GUI;
using System;
using System.Threading.Tasks;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// The view model that is a in interface to a <see cref="SerialIfSelector"/>.
    /// It allows to select a device from the <see cref="SerialIfDeviceCollection"/>.
    /// </summary>
    public sealed class SerialIfDeviceSelectorViewModel : SerialIfDeviceCollectionHandlerViewModel, IDisposable
    {
        /// <summary>
        /// A "connect" / "disconnect" toggle command. It disconnects the device
        /// if it is connected and connects the device if it is disconnected.
        /// </summary>
        public AsyncRelayCommand CmdToggleConnection { get; }

        /// <summary>
        /// Creates a new view model for the device selector.
        /// </summary>
        /// <param name="collector">the device selection collector model</param>
        public SerialIfDeviceSelectorViewModel([NotNull] SerialIfDeviceCollectorViewModel collector) : base(collector)
        {
            // The command is only enabled while a device is selected; with no device the toggle
            // cannot run from the view. This view model tells it to requery when the selection changes.
            CmdToggleConnection = new AsyncRelayCommand(ToggleConnectionAsync, () => HasDevice, this);
        }

        /// <summary>
        /// Toggles the <see cref="IsOpen"/> state.
        /// </summary>
        /// <returns>the error code from openening or closing the device</returns>
        private async Task<Result<SerialIfError>> ToggleConnectionAsync()
        {
            // This check repeats the command's enable condition, because the device can go away
            // between enabling and running.
            if (!HasDevice)
            {
                // With no device nothing is opened or closed, and the caller gets this error
                // result rather than an exception.
                return new Result<SerialIfError>(SerialIfError.NoDevice);
            }

            // The current open state picks the action, so one command serves both connect and
            // disconnect; each branch returns its own result.
            return IsOpen ? await CloseDeviceAsync() : await OpenDeviceAsync();
        }

        /// <summary>
        /// Does nothing because this view model is a readonly selector utility.
        /// </summary>
        protected override void SelectedDeviceChanged()
        {
        }
    }
}
