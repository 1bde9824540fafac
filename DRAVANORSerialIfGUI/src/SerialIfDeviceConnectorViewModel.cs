using JetBrains.Annotations;
using System;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// The view model that encapsulates device connection state machine
    /// capabilities. It opens serial device connections.
    /// </summary>
    public sealed class SerialIfDeviceConnectorViewModel : SerialIfDeviceCollectionHandlerViewModel, IDisposable
    {
        /// <summary>
        /// Creates a new device connector view model.
        /// </summary>
        /// <param name="collector">the collector model</param>
        public SerialIfDeviceConnectorViewModel([NotNull] SerialIfDeviceCollectorViewModel collector) : base(collector)
        {
        }

        /// <inheritdoc/>
        /// <remarks>
        /// Opens the new device if it is valid and closed.
        /// </remarks>
        protected override void SelectedDeviceChanged()
        {
            // Only a valid device that is still closed is opened, so reselecting an already open
            // device starts no second open.
            if (HasDevice && !Device.IsOpen)
            {
                // The open runs without being awaited, so this override returns at once and any
                // error result from the task is dropped here.
                _ = OpenDeviceAsync();
            }
        }
    }
}
