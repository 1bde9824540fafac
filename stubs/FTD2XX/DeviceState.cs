// Stand-in part: the memory of the emulated MobileSens device firmware (behind the FTDI D2XX stand-in).
// Everything the device answers comes from here; a test changes the device by setting these members.
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text;

namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    /// <summary>
    /// Extended version as the device sends it (16 bytes, little-endian): 8 bytes ASCII serial,
    /// zero-padded; u8 major; u8 minor; u16 release; 4 bytes ASCII ext, zero-padded.
    /// </summary>
    public sealed record VersionExtData(string Serial, byte Major, byte Minor, ushort Release, string Ext = "")
    {
        public const int Size = 16;

        public byte[] ToBytes()
        {
            var data = new byte[Size];
            Encoding.ASCII.GetBytes(Serial.Length > 8 ? Serial[..8] : Serial).CopyTo(data, 0);
            data[8] = Major;
            data[9] = Minor;
            BinaryPrimitives.WriteUInt16LittleEndian(data.AsSpan(10), Release);
            Encoding.ASCII.GetBytes(Ext.Length > 4 ? Ext[..4] : Ext).CopyTo(data, 12);
            return data;
        }
    }

    /// <summary>
    /// Firmware info as the device sends it for the system commands 0x30 (one info) and 0x31 (all infos).
    /// Layout of one info: six zero-terminated UTF-8 strings in this order:
    ///   Name \0 Device \0 Version \0 Date \0 Time \0 Revision \0
    /// (no string contains a zero byte; an empty field is just its terminator).
    /// 0x31 answers the infos of all modes (ordered by mode ID) back to back, without a count:
    /// a reader takes infos of six strings until the payload ends; a payload that ends inside an info is invalid.
    /// </summary>
    public sealed record FirmwareInfoData(string Name, string Device, string Version, string Date, string Time, string Revision)
    {
        public void WriteTo(Stream stream)
        {
            foreach (var text in new[] { Name, Device, Version, Date, Time, Revision })
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes);
                stream.WriteByte(0);
            }
        }
    }

    /// <summary>
    /// One firmware mode of the device: the version GetModeVersion answers while it runs and the firmware info of its image.
    /// </summary>
    public sealed class DeviceMode
    {
        public DeviceMode(VersionExtData version, FirmwareInfoData firmware)
        {
            Version = version;
            Firmware = firmware;
        }

        public VersionExtData Version { get; set; }
        public FirmwareInfoData Firmware { get; set; }
    }

    /// <summary>
    /// Memory of the emulated device.
    /// </summary>
    public sealed class DeviceState
    {
        public const byte BootModeId = 0x00;
        public const byte ServiceModeId = 0x01;
        public const byte UpdaterModeId = 0x02;

        /// <summary>Version of the SerialIf protocol: the raw 'V' answer, GetProtoVersion and the boot mode version.</summary>
        public VersionExtData ProtocolVersion { get; set; } = new("SerialIf", 1, 0, 0);

        /// <summary>Version of the application firmware (GetApplVersion).</summary>
        public VersionExtData ApplVersion { get; set; } = new("MobSenS", 1, 0, 0, "APPL");

        /// <summary>The modes the firmware knows, by mode ID (boot 0x00, Service 0x01, Updater 0x02).</summary>
        public SortedDictionary<byte, DeviceMode> Modes { get; } = new();

        /// <summary>ID of the running mode.</summary>
        public byte ModeId { get; set; } = BootModeId;

        /// <summary>The running application mode is unlocked (ModeOpen succeeded).</summary>
        public bool ModeOpen { get; set; }

        /// <summary>Password of the application modes as UTF-8 bytes; empty means none is set.</summary>
        public byte[] Password { get; set; } = [];

        /// <summary>16-byte key of the challenge login: the right response is challenge XOR key.</summary>
        public byte[] Key { get; set; } = RandomNumberGenerator.GetBytes(16);

        /// <summary>The challenge issued last (ModeOpen Param 2), null when none is pending.</summary>
        public byte[]? Challenge { get; set; }

        /// <summary>The request ID the device expects next.</summary>
        public byte RequestId { get; set; }

        /// <summary>Largest payload of a frame the device receives or sends (SerialIfConfig.MaxPayloadSize).</summary>
        public int MaxPayloadSize { get; set; } = 1024;

        /// <summary>UART setting of the device; bytes sent with other port settings are lost.</summary>
        public uint BaudRate { get; set; } = 115200;
        public byte DataBits { get; set; } = 8;
        public byte StopBits { get; set; } = 0;
        public byte Parity { get; set; } = 0;

        /// <summary>Fault injection: so many of the next frames the device sends carry a wrong CRC.</summary>
        public int CorruptCrcCount { get; set; }

        /// <summary>
        /// Fault injection: the adapter hands over only the first so many bytes of the next frame in one read
        /// (as a real adapter does when its read timeout falls inside a frame); 0 = whole frames.
        /// </summary>
        public int SplitNextFrameAt { get; set; }

        public DeviceState()
        {
            Modes[BootModeId] = new DeviceMode(ProtocolVersion,
                new FirmwareInfoData("MobileSens Boot", "MobileSens", "1.0.0", "2024-01-15", "12:00:00", "r100"));
            Modes[ServiceModeId] = new DeviceMode(new VersionExtData("MobSenS", 1, 0, 0, "SERV"),
                new FirmwareInfoData("MobileSens Service", "MobileSens", "1.0.0", "2024-01-15", "12:00:00", "r100"));
            Modes[UpdaterModeId] = new DeviceMode(new VersionExtData("MobSenU", 1, 0, 0, "UPDT"),
                new FirmwareInfoData("MobileSens Updater", "MobileSens", "1.0.0", "2024-01-15", "12:00:00", "r100"));
        }

        /// <summary>The mode that runs now.</summary>
        public DeviceMode CurrentMode => Modes[ModeId];

        /// <summary>What a power-up or reset does: boot mode, locked, no challenge. Stored data (password, key, ...) stays.</summary>
        public void Restart()
        {
            ModeId = BootModeId;
            ModeOpen = false;
            Challenge = null;
        }
    }
}
