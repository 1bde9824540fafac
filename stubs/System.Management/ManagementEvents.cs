// Stand-in for Windows WMI (System.Management), used off Windows: just the types FTDIHandleCollector calls.
// A started ManagementEventWatcher whose query names __InstanceCreationEvent / __InstanceDeletionEvent raises
// EventArrived when a device is attached to / detached from the FTD2XX stand-in's UsbBus (on a thread-pool thread,
// as WMI raises its events on its own threads). The event's TargetInstance is a Win32_USBHub-like object with
// DeviceID, Caption and Description.
using DRAVANOR.SerialIf.FTDI.D2XX.Emulation;

namespace System.Management
{
    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        /// <summary>
        /// The path is ignored in this stub, whereas System.Management keeps it as the WMI
        /// namespace to connect to.
        /// </summary>
        public ManagementScope(string path)
        {
        }

        public ConnectionOptions Options { get; set; } = new();
    }

    public class WqlEventQuery
    {
        public string EventClassName { get; set; } = "";

        public TimeSpan WithinInterval { get; set; }

        public string Condition { get; set; } = "";

        internal string QueryString
        {
            get
            {
                var text = "select * from " + EventClassName;
                if (WithinInterval != TimeSpan.Zero)
                {
                    text += " within " + WithinInterval.TotalSeconds;
                }
                if (Condition.Length > 0)
                {
                    text += " where " + Condition;
                }
                return text;
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object? value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object? Value { get; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object? value) => properties[name] = new PropertyData(name, value);

        public PropertyData this[string propertyName]
            => properties.TryGetValue(propertyName, out var data) ? data : throw new ManagementException("Not found");
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; } = new();

        public object? this[string propertyName] => Properties[propertyName].Value;
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher
    {
        private readonly WqlEventQuery query;
        private bool started;

        /// <summary>
        /// The scope is ignored in this stub; the events come from UsbBus, not from WMI.
        /// </summary>
        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
            this.query = query;
        }

        public event EventArrivedEventHandler? EventArrived;

        public void Start()
        {
            if (!started)
            {
                started = true;
                UsbBus.Changed += OnBusChanged;
            }
        }

        public void Stop()
        {
            if (started)
            {
                started = false;
                UsbBus.Changed -= OnBusChanged;
            }
        }

        private void OnBusChanged(object? sender, UsbBusEventArgs e)
        {
            var text = query.QueryString;
            bool watched = e.Attached
                ? text.Contains("__InstanceCreationEvent", StringComparison.OrdinalIgnoreCase)
                : text.Contains("__InstanceDeletionEvent", StringComparison.OrdinalIgnoreCase);
            // The Condition is not evaluated in this stub. Any query whose text names Win32_USBHub
            // matches, whereas WMI filters events by the full where clause.
            if (!watched || !text.Contains("Win32_USBHub", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var device = e.Device;
            var hub = new ManagementBaseObject();
            hub.Properties.Add("DeviceID", $@"USB\VID_{device.VendorId:X4}&PID_{device.ProductId:X4}\{device.SerialNumber}");
            hub.Properties.Add("Caption", "USB Serial Converter");
            hub.Properties.Add("Description", "USB Serial Converter");
            var ev = new ManagementBaseObject();
            ev.Properties.Add("TargetInstance", hub);
            ThreadPool.QueueUserWorkItem(_ => EventArrived?.Invoke(this, new EventArrivedEventArgs(ev)));
        }
    }
}
