/*
 * Turns handle added and removed notifications from an IHandleCollector into SerialIfDevice
 * objects built with the shared Config, and raises its own CollectionChanged with those devices.
 * Start and Stop are forwarded to the underlying collector. Stop closes every device, clears the
 * list, reports the devices as removed, and then disposes them. Dispose stops the collector and
 * unsubscribes from it, after which IsValid is false and Start does nothing.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Handler for changes in the collection of serial interface devices.
    /// </summary>
    public delegate void SerialIfDeviceCollectionChanged(IEnumerable<SerialIfDevice> added, IEnumerable<SerialIfDevice> removed);

    /// <summary>
    /// Collector to collect sensor devices connected via serial interface.
    /// </summary>
    public class SerialIfDeviceCollector : IDisposable
    {
        #region Properties

        /// <summary>
        /// Set to null by Dispose, so IsValid and IsActive become false for good.
        /// </summary>
        private IHandleCollector? Collector;

        [MemberNotNullWhen(true, nameof(Collector))]
        public bool IsValid => Collector != null;

        [MemberNotNullWhen(true, nameof(Collector))]
        public bool IsActive => IsValid && Collector.IsActive;

        public bool HasDevice => Devices.Count > 0;

        public SerialIfConfig Config
        {
            get;
            set;
        }

        private readonly List<SerialIfDevice> devices = new();

        /// <summary>
        /// Returns the internal list itself, so any change a caller makes affects the collector
        /// directly.
        /// </summary>
        public List<SerialIfDevice> Devices => devices;
        #endregion

        #region Events

        public event SerialIfDeviceCollectionChanged? CollectionChanged;

        #endregion

        public SerialIfDeviceCollector(SerialIfConfig config, IHandleCollector collector)
        {
            Collector = collector;
            Config = config;
            // Unsubscribed again in Dispose.
            Collector.CollectionChanged += Handle_CollectionChanged;
        }

        public void Start()
        {
            if (IsValid && !IsActive)
            {
                // Skipped if the collector is already active or has been disposed.
                Collector.Start();
            }
        }

        public void Stop()
        {
            if (IsActive)
            {
                Collector?.Stop();
                // Stays null when there are no devices, so no event is raised for an empty stop.
                SerialIfDevice[]? removed = null;
                if (Devices.Count > 0)
                {
                    // Copied first because the list is cleared before the event is raised.
                    removed = Devices.ToArray();
                    foreach (var dev in removed)
                    {
                        dev.Close();
                    }
                }
                Devices.Clear();
                if (removed != null)
                {
                    // Handlers see the removed devices after the list is cleared but before they
                    // are disposed.
                    OnCollectionChanged(Enumerable.Empty<SerialIfDevice>(), removed);
                    foreach (var dev in removed)
                    {
                        dev.Dispose();
                    }
                }
            }
        }

        private void Handle_CollectionChanged(IEnumerable<ISerialIf_HAL_Handle> added, IEnumerable<ISerialIf_HAL_Handle> removed)
        {
            UpdateDevices(added, removed);
        }

        private void UpdateDevices(IEnumerable<ISerialIf_HAL_Handle> added, IEnumerable<ISerialIf_HAL_Handle> removed)
        {
            List<SerialIfDevice> devs = new();
            List<SerialIfDevice> devsRemoved = new();
            foreach (ISerialIf_HAL_Handle handle in added)
            {
                // A handle that already has a device is skipped, so a repeated add does not create
                // a second device.
                if (Devices.Find(dev => dev.Equals(handle)) == null)
                {
                    // handle.Create() supplies the HAL instance the new device wraps.
                    SerialIfDevice dev = new(Config, handle.Create());
                    devices.Add(dev);
                    devs.Add(dev);
                }
            }
            foreach (ISerialIf_HAL_Handle handle in removed)
            {
                SerialIfDevice? dev = Devices.Find(dev => dev.Equals(handle));
                // Handles without a matching device are ignored.
                if (dev != null)
                {
                    dev.Close();
                    dev.Disconnected();
                    devsRemoved.Add(dev);
                }
            }

            // No event is raised when nothing was added or removed.
            if (devs.Count > 0 || devsRemoved.Count > 0)
            {
                OnCollectionChanged(devs, devsRemoved);
            }

            if (devsRemoved.Count > 0)
            {
                // Removal is done after the event, so handlers still find removed devices in
                // Devices during the callback. For example, if one handle is removed, the event
                // lists one device and Devices still holds it until this loop runs.
                foreach (var dev in devsRemoved)
                {
                    devices.Remove(dev);
                    dev.Dispose();
                }
            }
        }

        private void OnCollectionChanged(IEnumerable<SerialIfDevice> added, IEnumerable<SerialIfDevice> removed)
        {
            CollectionChanged?.Invoke(added, removed);
        }

        public void Dispose()
        {
            if (IsValid)
            {
                // Stop runs while still subscribed, and only then is the handler detached.
                Stop();
                Collector.CollectionChanged -= Handle_CollectionChanged;
                Collector = null;
            }
        }
    }
}
