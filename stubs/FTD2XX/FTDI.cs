// Stand-in for the FTDI D2XX driver's .NET wrapper (class FTDI): just the members and nested types that
// DRAVANORSerialIfFTDI calls. Instead of USB hardware it talks to the emulated MobileSens devices on UsbBus.
// One instance (Instance) holds at most one open device, like one D2XX handle.
using DRAVANOR.SerialIf.FTDI.D2XX.Emulation;

namespace DRAVANOR.SerialIf.FTDI.D2XX
{
    /// <summary>
    /// Imitates the FTDI D2XX .NET wrapper over the emulated devices on UsbBus instead of USB
    /// hardware. A single shared Instance holds at most one open device, and each call first asks
    /// Target whether that device is still attached. Read and Write hand bytes straight to the
    /// device's Transmit and Receive. Unlike the real wrapper, which callers create with new, this
    /// class has only a private constructor.
    /// </summary>
    public class FTDI
    {
        /// <summary>
        /// Only these FT_STATUS values exist here; the real wrapper's enum has more, such as
        /// FT_DEVICE_NOT_OPENED = 3, and uses the same numbers for the ones shown.
        /// </summary>
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_IO_ERROR = 4,
            FT_INVALID_PARAMETER = 6,
            FT_INVALID_BAUD_RATE = 7
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_BM = 0,
            FT_DEVICE_232R = 5,
            FT_DEVICE_X_SERIES = 9
        }

        public class FT_STOP_BITS
        {
            public const byte FT_STOP_BITS_1 = 0x00;
            public const byte FT_STOP_BITS_2 = 0x02;
        }

        public class FT_PARITY
        {
            public const byte FT_PARITY_NONE = 0x00;
            public const byte FT_PARITY_ODD = 0x01;
            public const byte FT_PARITY_EVEN = 0x02;
            public const byte FT_PARITY_MARK = 0x03;
            public const byte FT_PARITY_SPACE = 0x04;
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 0x01;
            public const byte FT_PURGE_TX = 0x02;
        }

        public class FT_FLAGS
        {
            public const uint FT_FLAGS_OPENED = 0x00000001;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public uint Flags;
            public FT_DEVICE Type;
            public uint ID;
            public uint LocId;
            public string? SerialNumber;
            public string? Description;
        }

        public class FT_EEPROM_DATA
        {
            public ushort VendorID;
            public ushort ProductID;
            public string? Manufacturer;
            public string? ManufacturerID;
            public string? Description;
            public string? SerialNumber;
        }

        public class FT232R_EEPROM_STRUCTURE : FT_EEPROM_DATA
        {
        }

        /// <summary>
        /// Driver and library versions are fixed numbers in this stub; the real wrapper reads them
        /// from the installed driver and DLL.
        /// </summary>
        private const uint DriverVersion = 0x00021224;
        private const uint LibraryVersion = 0x00030204;
        private const byte ModemStatusCts = 0x10;

        public static FTDI Instance { get; } = new();

        private readonly object sync = new();
        private EmulatedDevice? device;
        private uint baudRate = 9600;
        private byte dataBits = 8;
        private byte stopBits = FT_STOP_BITS.FT_STOP_BITS_1;
        private byte parity = FT_PARITY.FT_PARITY_NONE;
        private uint readTimeout;

        private FTDI()
        {
        }

        public bool IsOpen
        {
            get { lock (sync) { return device != null; } }
        }

        public static string GetErrorMessage(FT_STATUS status) => status switch
        {
            FT_STATUS.FT_OK => "OK",
            FT_STATUS.FT_INVALID_HANDLE => "Invalid handle",
            FT_STATUS.FT_DEVICE_NOT_FOUND => "Device not found",
            FT_STATUS.FT_IO_ERROR => "I/O error",
            FT_STATUS.FT_INVALID_PARAMETER => "Invalid parameter",
            FT_STATUS.FT_INVALID_BAUD_RATE => "Invalid baud rate",
            _ => $"Unknown status {(int)status}"
        };

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)UsbBus.Devices.Count;
            return FT_STATUS.FT_OK;
        }

        /// <summary>Fills one node per attached device into the caller's array.</summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            var devices = UsbBus.Devices;
            EmulatedDevice? open;
            lock (sync)
            {
                open = device;
            }
            for (int i = 0; i < devicelist.Length && i < devices.Count; i++)
            {
                var d = devices[i];
                devicelist[i] = new FT_DEVICE_INFO_NODE
                {
                    Flags = d == open ? FT_FLAGS.FT_FLAGS_OPENED : 0,
                    Type = d.ChipType,
                    ID = ((uint)d.VendorId << 16) | d.ProductId,
                    LocId = d.LocId,
                    SerialNumber = d.SerialNumber,
                    Description = d.Description
                };
            }
            return devicelist.Length > devices.Count ? FT_STATUS.FT_DEVICE_NOT_FOUND : FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            var found = UsbBus.Find(serialnumber);
            if (found == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            lock (sync)
            {
                device = found;
                readTimeout = 0;
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            lock (sync)
            {
                if (device == null)
                {
                    return FT_STATUS.FT_INVALID_HANDLE;
                }
                device = null;
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>The open device, or the status that tells why there is none to talk to.</summary>
        private FT_STATUS Target(out EmulatedDevice? target)
        {
            lock (sync)
            {
                target = device;
            }
            if (target == null)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }
            return UsbBus.IsAttached(target) ? FT_STATUS.FT_OK : FT_STATUS.FT_IO_ERROR;
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            var status = Target(out _);
            if (status == FT_STATUS.FT_OK)
            {
                if (BaudRate == 0)
                {
                    return FT_STATUS.FT_INVALID_BAUD_RATE;
                }
                lock (sync)
                {
                    baudRate = BaudRate;
                }
            }
            return status;
        }

        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            var status = Target(out _);
            if (status == FT_STATUS.FT_OK)
            {
                if ((DataBits != 7 && DataBits != 8) || (StopBits != FT_STOP_BITS.FT_STOP_BITS_1 && StopBits != FT_STOP_BITS.FT_STOP_BITS_2)
                    || Parity > FT_PARITY.FT_PARITY_SPACE)
                {
                    return FT_STATUS.FT_INVALID_PARAMETER;
                }
                lock (sync)
                {
                    dataBits = DataBits;
                    stopBits = StopBits;
                    parity = Parity;
                }
            }
            return status;
        }

        /// <summary>Flow control is accepted; the host drives RTS itself, so nothing else depends on it.</summary>
        public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff)
        {
            var status = Target(out _);
            if (status == FT_STATUS.FT_OK && FlowControl is not (0x0000 or 0x0100 or 0x0200 or 0x0400))
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            return status;
        }

        /// <summary>Read timeout in ms (0 = wait until the buffer is full); the write timeout is never reached here.</summary>
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            var status = Target(out _);
            if (status == FT_STATUS.FT_OK)
            {
                lock (sync)
                {
                    readTimeout = ReadTimeout;
                }
            }
            return status;
        }

        public FT_STATUS Purge(uint purgemask)
        {
            var status = Target(out var target);
            if (status == FT_STATUS.FT_OK && (purgemask & FT_PURGE.FT_PURGE_RX) != 0)
            {
                // TX bytes reach the device at once, so only the receive side can hold anything.
                target!.PurgeTransmitted();
            }
            return status;
        }

        /// <summary>Waits until the buffer is full or the read timeout expired; FT_OK with the count (0 is normal).</summary>
        public FT_STATUS Read(Span<byte> buffer, ref uint numBytesRead)
        {
            // Read and Write take spans here, while the real wrapper takes a byte array plus a
            // byte count.
            numBytesRead = 0;
            var status = Target(out var target);
            if (status != FT_STATUS.FT_OK)
            {
                return status;
            }
            int timeout;
            lock (sync)
            {
                timeout = readTimeout == 0 ? int.MaxValue : (int)Math.Min(readTimeout, int.MaxValue);
            }
            int count = target!.Transmit(buffer, timeout);
            if (!UsbBus.IsAttached(target))
            {
                return FT_STATUS.FT_IO_ERROR;
            }
            numBytesRead = (uint)count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(ReadOnlySpan<byte> buffer, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            var status = Target(out var target);
            if (status != FT_STATUS.FT_OK)
            {
                return status;
            }
            bool lineMatches;
            lock (sync)
            {
                lineMatches = target!.LineMatches(baudRate, dataBits, stopBits, parity);
            }
            // With other line settings than the device's UART the bytes go out but the device cannot read them.
            if (lineMatches)
            {
                target!.Receive(buffer);
            }
            numBytesWritten = (uint)buffer.Length;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetRTS(bool Enable)
        {
            var status = Target(out var target);
            if (status == FT_STATUS.FT_OK)
            {
                target!.SetRts(Enable);
            }
            return status;
        }

        public FT_STATUS SetDTR(bool Enable)
        {
            var status = Target(out var target);
            if (status == FT_STATUS.FT_OK)
            {
                target!.SetDtr(Enable);
            }
            return status;
        }

        /// <summary>Low byte of the modem status: 0x10 (CTS bit) while the device is ready, 0x00 while it is busy streaming.</summary>
        public FT_STATUS GetModemStatus(ref byte ModemStatus)
        {
            var status = Target(out var target);
            if (status == FT_STATUS.FT_OK)
            {
                ModemStatus = target!.CtsBusy ? (byte)0 : ModemStatusCts;
            }
            return status;
        }

        public FT_STATUS GetDriverVersion(ref uint DriverVersion)
        {
            var status = Target(out _);
            if (status == FT_STATUS.FT_OK)
            {
                DriverVersion = FTDI.DriverVersion;
            }
            return status;
        }

        public FT_STATUS GetLibraryVersion(ref uint LibraryVersion)
        {
            LibraryVersion = FTDI.LibraryVersion;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceType(ref FT_DEVICE DeviceType)
        {
            var status = Target(out var target);
            if (status == FT_STATUS.FT_OK)
            {
                DeviceType = target!.ChipType;
            }
            return status;
        }

        public FT_STATUS ReadFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            var status = Target(out var target);
            if (status != FT_STATUS.FT_OK)
            {
                return status;
            }
            if (target!.ChipType != FT_DEVICE.FT_DEVICE_232R)
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            ee232r.VendorID = target.VendorId;
            ee232r.ProductID = target.ProductId;
            ee232r.Manufacturer = target.Manufacturer;
            ee232r.ManufacturerID = target.ManufacturerId;
            ee232r.Description = target.Description;
            ee232r.SerialNumber = target.SerialNumber;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS WriteFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            var status = Target(out var target);
            if (status != FT_STATUS.FT_OK)
            {
                return status;
            }
            if (target!.ChipType != FT_DEVICE.FT_DEVICE_232R)
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            target.VendorId = ee232r.VendorID;
            target.ProductId = ee232r.ProductID;
            target.Manufacturer = ee232r.Manufacturer ?? "";
            target.ManufacturerId = ee232r.ManufacturerID ?? "";
            target.Description = ee232r.Description ?? "";
            target.SerialNumber = ee232r.SerialNumber ?? "";
            return FT_STATUS.FT_OK;
        }
    }
}
