// Stand-in part: the USB bus behind the FTDI D2XX stand-in, with the emulated MobileSens devices plugged into it.
// One device, filled as a device in use, is attached when the process starts (first use of the bus); tests attach
// and detach more, which stay empty unless the test fills them.
// The System.Management stand-in turns the bus events into WMI creation/deletion events.
namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    public sealed class UsbBusEventArgs(EmulatedDevice device, bool attached) : EventArgs
    {
        public EmulatedDevice Device { get; } = device;
        public bool Attached { get; } = attached;
    }

    public static class UsbBus
    {
        /// <summary>Adapter serial number of the device attached at process start (it holds what a device in use holds).</summary>
        public const string DefaultSerialNumber = "MS000001";

        private static readonly object sync = new();
        private static readonly List<EmulatedDevice> devices = new();
        private static uint nextLocId = 0x1011;

        /// <summary>Raised (on the attaching / detaching thread) after a device was attached or detached.</summary>
        public static event EventHandler<UsbBusEventArgs>? Changed;

        static UsbBus()
        {
            var device = new EmulatedDevice(DefaultSerialNumber);
            device.FillAsInUse();
            Attach(device);
        }

        /// <summary>The attached devices, in attach order.</summary>
        public static IReadOnlyList<EmulatedDevice> Devices
        {
            get { lock (sync) { return devices.ToArray(); } }
        }

        public static EmulatedDevice? Find(string serialNumber)
        {
            lock (sync)
            {
                return devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
            }
        }

        public static bool IsAttached(EmulatedDevice device)
        {
            lock (sync)
            {
                return devices.Contains(device);
            }
        }

        /// <summary>Plugs in a new device with this adapter serial number.</summary>
        public static EmulatedDevice Attach(string serialNumber, string description = "MobileSens")
            => Attach(new EmulatedDevice(serialNumber, description));

        /// <summary>Plugs in a device (again); it powers up in boot mode.</summary>
        private static EmulatedDevice Attach(EmulatedDevice device)
        {
            lock (sync)
            {
                if (devices.Contains(device))
                {
                    return device;
                }
                device.LocId = nextLocId++;
                device.PowerOn();
                devices.Add(device);
            }
            Changed?.Invoke(null, new UsbBusEventArgs(device, true));
            return device;
        }

        /// <summary>Unplugs a device; an open handle on it fails from then on.</summary>
        public static bool Detach(EmulatedDevice device)
        {
            lock (sync)
            {
                if (!devices.Remove(device))
                {
                    return false;
                }
                device.PowerOff();
            }
            Changed?.Invoke(null, new UsbBusEventArgs(device, false));
            return true;
        }
    }
}
