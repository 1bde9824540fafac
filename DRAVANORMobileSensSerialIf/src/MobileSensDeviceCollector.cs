using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// Handler for changes in the collection of MobileSens devices.
    /// </summary>
    public delegate void MobileSensDeviceCollectionChanged(IEnumerable<MobileSens> added, IEnumerable<MobileSens> removed);

    /// <summary>
    /// Collects the MobileSens devices: one <see cref="MobileSens"/> per <see cref="SerialIfDevice"/> of a
    /// <see cref="SerialIfDeviceCollector"/> on the MobileSens link settings.
    /// </summary>
    public class MobileSensDeviceCollector : IDisposable
    {
        /// <summary>
        /// Link settings of a MobileSens: 115200 baud, 8N1, no flow control, 1024 bytes payload.
        /// </summary>
        public static readonly SerialIfConfig Config = new(115200, DataBits.Eight, Parity.None, StopBits.One, FlowControl.None, 1024);

        private readonly SerialIfDeviceCollector Collector;

        private readonly List<MobileSens> devices = new();

        public MobileSensDeviceCollector(IHandleCollector collector)
        {
            Collector = new SerialIfDeviceCollector(Config, collector);
            Collector.CollectionChanged += Collector_CollectionChanged;
        }

        public event MobileSensDeviceCollectionChanged? CollectionChanged;

        public bool IsActive => Collector.IsActive;

        public IReadOnlyList<MobileSens> Devices => devices;

        public void Start() => Collector.Start();

        public void Stop() => Collector.Stop();

        private void Collector_CollectionChanged(IEnumerable<SerialIfDevice> added, IEnumerable<SerialIfDevice> removed)
        {
            List<MobileSens> devsAdded = new();
            foreach (SerialIfDevice dev in added)
            {
                MobileSens mobile = new(dev);
                devices.Add(mobile);
                devsAdded.Add(mobile);
            }
            List<MobileSens> devsRemoved = devices.Where(m => removed.Contains(m.SerialIfDevice)).ToList();
            foreach (MobileSens mobile in devsRemoved)
            {
                devices.Remove(mobile);
            }
            CollectionChanged?.Invoke(devsAdded, devsRemoved);
        }

        public void Dispose()
        {
            Collector.CollectionChanged -= Collector_CollectionChanged;
            Collector.Dispose();
            devices.Clear();
        }
    }
}
