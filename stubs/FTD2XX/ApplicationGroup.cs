// Stand-in part: the application command groups of the emulated MobileSens device firmware (service mode),
// answering what 002's ApplicationProtocol sends from the memory kept in ApplicationState.
// Written from the wire: the group and sub-command codes mirror the constants of ApplicationProtocol.
using System.Buffers.Binary;
using System.Diagnostics;
using System.Text;

namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    /// <summary>
    /// A circular flash log ("CFS"): the image the device sends is its descriptor followed by all its sectors of
    /// 32768 bytes. Each entry takes one 16-byte chunk; the sector being written is marked valid + not full
    /// (0xFE), the full ones before it valid + full (0xFC), the others erased.
    /// </summary>
    public sealed class CfsLog
    {
        public const int SectorSize = 32768;
        public const int ChunkSize = 16;
        public const int DataOffset = 512;
        public const int ChunksPerSector = (SectorSize - DataOffset) / ChunkSize;

        public CfsLog(string magic, byte major, byte minor, ushort patch, byte[] descriptorBody, int sectorCount)
        {
            DataHeader = Header(magic, major, minor, patch);
            DescriptorBody = descriptorBody;
            SectorCount = sectorCount;
        }

        public byte[] DataHeader { get; }
        /// <summary>u16 NumValues, u16 NumEntries, u32 DataSize, value and entry descriptors.</summary>
        public byte[] DescriptorBody { get; }
        public int SectorCount { get; }
        /// <summary>Sector that holds the oldest entry.</summary>
        public int FirstSector { get; set; }
        /// <summary>The entries, oldest first: entry byte (bit 7 = new record, bits 0-6 = entry ID) and values.</summary>
        public List<byte[]> Entries { get; } = new();

        public static byte[] Header(string magic, byte major, byte minor, ushort patch)
        {
            var data = new byte[8];
            Encoding.ASCII.GetBytes(magic).CopyTo(data, 0);
            data[4] = major;
            data[5] = minor;
            BinaryPrimitives.WriteUInt16LittleEndian(data.AsSpan(6), patch);
            return data;
        }

        public static readonly byte[] CfsHeader = Header("CFSY", 1, 0, 0);

        /// <summary>Sectors in use: the full ones and the one being written.</summary>
        public int UsedSectors => Entries.Count / ChunksPerSector + 1;

        /// <summary>A new entry of this ID: bit 7 is set on the first entry of the ID in the log, so all entries of
        /// an ID form its one record.</summary>
        public byte[] NewEntry(byte id, params byte[] values)
            => [(byte)(Entries.Any(e => (e[0] & 0x7F) == id) ? id : 0x80 | id), .. values];

        public void Add(byte[] entry)
        {
            Entries.Add(entry);
            if (UsedSectors > SectorCount)
            {
                // The log is full: the oldest sector is overwritten.
                Entries.RemoveRange(0, ChunksPerSector);
                FirstSector = (FirstSector + 1) % SectorCount;
            }
        }

        /// <summary>Frees every full sector; the one being written stays.</summary>
        public void FreeFullSectors()
        {
            int full = UsedSectors - 1;
            Entries.RemoveRange(0, full * ChunksPerSector);
            FirstSector = (FirstSector + full) % SectorCount;
        }

        /// <summary>u32 NumSectors, u32 SectorSize, u32 UsedSectors.</summary>
        public byte[] MemoryInfo() => ApplicationState.MemoryInfo((uint)SectorCount, (uint)UsedSectors);

        public byte[] Image()
        {
            var image = new byte[DataHeader.Length + CfsHeader.Length + DescriptorBody.Length + SectorCount * SectorSize];
            Array.Fill(image, (byte)0xFF);
            DataHeader.CopyTo(image, 0);
            CfsHeader.CopyTo(image, 8);
            DescriptorBody.CopyTo(image, 16);
            int sectors = DataHeader.Length + CfsHeader.Length + DescriptorBody.Length;
            for (int used = 0; used < UsedSectors; used++)
            {
                var sector = image.AsSpan(sectors + (FirstSector + used) % SectorCount * SectorSize, SectorSize);
                DataHeader.CopyTo(sector);
                CfsHeader.CopyTo(sector[8..]);
                BinaryPrimitives.WriteUInt32LittleEndian(sector[16..], ChunkSize);
                var entries = Entries.Skip(used * ChunksPerSector).Take(ChunksPerSector).ToArray();
                bool current = used == UsedSectors - 1;
                sector[256] = current ? (byte)0xFE : (byte)0xFC;
                // Data-chunk bitmap: a cleared bit is a used chunk, LSB first.
                for (int chunk = 0; chunk < entries.Length; chunk++)
                {
                    sector[260 + chunk / 8] &= (byte)~(1 << (chunk % 8));
                    var data = sector.Slice(DataOffset + chunk * ChunkSize, ChunkSize);
                    data.Clear();
                    entries[chunk].CopyTo(data);
                }
            }
            return image;
        }
    }

    /// <summary>
    /// The application memory of the emulated device: what the service-mode commands read and change.
    /// A test sets the state it needs here.
    /// </summary>
    public sealed class ApplicationState
    {
        public const int ConfigSizeNoLtl = 116;
        public const int ConfigSize = 144;
        public const int DataFlashSize = 0x2000;
        /// <summary>Device data area of the data flash: factory block at 0x0000, user block at 0x0800.</summary>
        public const int DeviceDataPartSize = 0x0800;
        public const int DeviceDataAreaSize = 2 * DeviceDataPartSize;
        public const int FlashSize = 0x40000;
        public const int RecordBlockSize = 4096;

        private readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>Header of the configuration layout ("CONF" = low-g device, version with the long-term-log block).</summary>
        public byte[] ConfigVersion { get; set; } = CfsLog.Header("CONF", 1, 1, 0);
        public byte[] RecordVersion { get; set; } = CfsLog.Header("RECO", 1, 1, 0);
        public byte[] LogVersion { get; set; } = CfsLog.Header("STAT", 1, 0, 1);
        /// <summary>Header of the sensor configuration (live stream configuration and record memory).</summary>
        public byte[] SensorConfigVersion { get; set; } = CfsLog.Header("SCfg", 1, 0, 0);

        /// <summary>The sensors of the live stream: u16 ID, sample size, and where its config lies in the active
        /// configuration (offset, size; size 0 = none): tick, acceleration, temperature.</summary>
        public List<(ushort Id, byte DataSize, int ConfigOffset, byte ConfigSize)> Sensors { get; } =
            new() { (0x0000, 2, 0, 0), (0x0001, 6, 80, 7), (0x0003, 2, 0, 0) };

        /// <summary>The sensors of the records, in the order of their samples: acceleration (static config: range,
        /// rate, filter, OSR), trigger (static config: the trigger block), ramp (no static config).</summary>
        public static readonly (ushort Id, byte DataSize, int ConfigOffset, byte ConfigSize, byte StaticSize)[] RecordSensors =
            [(0x0001, 6, 80, 7, 4), (0x0002, 8, 94, 16, 16), (0x8000, 2, 72, 8, 0)];

        public byte[] DefaultConfig { get; set; }
        public byte[] ActiveConfig { get; set; }
        /// <summary>The stored configuration; null when none is stored.</summary>
        public byte[]? StoredConfig { get; set; }

        /// <summary>The records in memory, each its bytes from the "RECO" header on.</summary>
        public List<byte[]> Records { get; } = new();

        public CfsLog Statistics { get; } = new("STAT", 1, 0, 1, StatisticDescriptor(), 4);
        public CfsLog LongTermLog { get; } = new("LTLG", 1, 0, 0, LtlDescriptor(), 4);

        public uint DeployTime { get; set; } = 86400;
        public uint BatteryTime { get; set; } = 172800;
        public uint SleepTime { get; set; } = 80000;
        public uint ServiceTime { get; set; } = 3600;
        public uint CounterSectors { get; set; } = 2;
        public uint CounterUsedSectors { get; set; } = 2;
        public uint AlarmStateSectors { get; set; } = 2;
        public uint AlarmStateUsedSectors { get; set; } = 1;

        /// <summary>Hardware flags: bit 0 AS6221, bit 1 BMA400, bit 2 ADXL372.</summary>
        public byte HardwareFlags { get; set; } = 0x07;
        /// <summary>Battery voltage raw (V = raw / 1024).</summary>
        public ushort UBattRaw { get; set; } = 3072;

        /// <summary>Y2K seconds of the clock when it was last set.</summary>
        private uint clockBase = 757382400; // 2024-01-01
        private TimeSpan clockSetAt = TimeSpan.Zero;

        public bool LedEnable { get; set; }
        public bool Led0 { get; set; }
        public bool Led1 { get; set; }

        /// <summary>Error log entries (u32 Y2K time, u16 code, u16 param), before and since the last power-up.</summary>
        public List<(uint Time, ushort Code, ushort Param)> OlderErrors { get; } = new() { (757000000, 0x0101, 0x0002) };
        public List<(uint Time, ushort Code, ushort Param)> CurrentErrors { get; } = new() { (757382000, 0x0203, 0x0010) };

        public byte[] DataFlash { get; } = Erased(DataFlashSize);
        public byte[] Flash { get; } = Erased(FlashSize);

        public bool AccEnabled { get; set; }
        public uint AccCountIrq1 { get; set; }
        public uint AccCountIrq2 { get; set; }
        /// <summary>Samples produced so far (drives the live sample values).</summary>
        public uint SampleCount { get; set; }
        public short TemperatureCentiDeg { get; set; } = 2350;
        /// <summary>Raw 12-bit accelerometer Y and Z; X swings around 0 with the sample count.</summary>
        public short AccY { get; set; }
        public short AccZ { get; set; } = 512;

        public ApplicationState()
        {
            DefaultConfig = MakeDefaultConfig();
            ActiveConfig = (byte[])DefaultConfig.Clone();
            StoredConfig = (byte[])DefaultConfig.Clone();
            Statistics.Add(StatEntry(0x00, 0x00)); // DeviceState: PowerOnReset
        }

        private static byte[] Erased(int size)
        {
            var data = new byte[size];
            Array.Fill(data, (byte)0xFF);
            return data;
        }

        public static byte[] MemoryInfo(uint numSectors, uint usedSectors)
        {
            var data = new byte[12];
            BinaryPrimitives.WriteUInt32LittleEndian(data, numSectors);
            BinaryPrimitives.WriteUInt32LittleEndian(data.AsSpan(4), CfsLog.SectorSize);
            BinaryPrimitives.WriteUInt32LittleEndian(data.AsSpan(8), usedSectors);
            return data;
        }

        /// <summary>The clock (Y2K seconds).</summary>
        public uint Now => clockBase + (uint)(clock.Elapsed - clockSetAt).TotalSeconds;

        public void SetClock(uint y2kSeconds)
        {
            clockBase = y2kSeconds;
            clockSetAt = clock.Elapsed;
        }

        private ushort Tick => (ushort)clock.ElapsedMilliseconds;

        /// <summary>A statistics entry: entry ID (0 DeviceState, 1 RecordSaved, 2 Deleted), u32 time, u8 value.</summary>
        public byte[] StatEntry(byte id, byte value) => Statistics.NewEntry(id, [.. BitConverter.GetBytes(Now), value]);

        /// <summary>A long-term-log entry of the present temperature: entry ID 0, u32 time, i16 temperature.</summary>
        public void LogTemperature()
            => LongTermLog.Add(LongTermLog.NewEntry(0x00, [.. BitConverter.GetBytes(Now), .. BitConverter.GetBytes(TemperatureCentiDeg)]));

        /// <summary>Erases the record memory and logs it (Deleted: Records).</summary>
        public void EraseRecords()
        {
            Records.Clear();
            Statistics.Add(StatEntry(0x02, 0x10));
        }

        internal ushort ConfigU16(int offset) => BinaryPrimitives.ReadUInt16LittleEndian(ActiveConfig.AsSpan(offset));

        /// <summary>
        /// A trigger event: NumEntries sample sets of the record sensors at the configured rate, stored as the next
        /// "RECO" record, and a RecordSaved statistics entry with its trigger peak. Trigger = |X|, hold = the sum of
        /// the trigger over the last TrgThresholdTime (at most 128 samples); ramp = IncVal every TickMS up to MaxVal.
        /// </summary>
        public void SaveRecord(string serial, byte[] firmwareVersion)
        {
            ushort freq = Math.Max(ConfigU16(88), (ushort)1), entries = ConfigU16(90);
            uint tickMs = Math.Max(BinaryPrimitives.ReadUInt32LittleEndian(ActiveConfig.AsSpan(72)), 1u);
            int window = Math.Clamp(ConfigU16(100) * freq / 10000, 1, 128);
            var acc = Enumerable.Range(0, entries).Select(_ => AccSample(SampleCount++)).ToArray();
            int[] trg = acc.Select(a => Math.Abs((int)a.X)).ToArray();
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            w.Write(RecordVersion);
            w.Write(Now);
            w.Write(Encoding.ASCII.GetBytes(serial.PadRight(16, '\0')[..16]));
            w.Write(firmwareVersion);
            ushort[] fields = [(ushort)trg.DefaultIfEmpty().Max(), (ushort)RecordSensors.Length, freq, (ushort)(Records.Count + 1),
                entries, (ushort)(entries / 4), 0];
            foreach (ushort field in fields) w.Write(field);
            w.Write(TemperatureCentiDeg);
            foreach (var sensor in RecordSensors) { w.Write(sensor.Id); w.Write(sensor.DataSize); w.Write(sensor.StaticSize); }
            foreach (var sensor in RecordSensors) w.Write(ActiveConfig, sensor.ConfigOffset, sensor.StaticSize);
            w.Write(0u);
            for (int i = 0; i < entries; i++)
            {
                foreach (short axis in new[] { acc[i].X, acc[i].Y, acc[i].Z }) w.Write((ushort)(axis & 0xFFF));
                w.Write(trg[i]);
                w.Write(trg[Math.Max(0, i - window + 1)..(i + 1)].Sum());
                w.Write((ushort)((uint)i * 10000 / freq / tickMs * ConfigU16(76) % (ConfigU16(78) + 1)));
            }
            while (ms.Length % 4 != 0) w.Write((byte)0);
            w.Write(Crc32.Calculate(ms.ToArray()));
            Records.Add(ms.ToArray());
            Statistics.Add(StatEntry(0x01, (byte)Math.Min(255, (int)fields[0]))); // RecordSaved: trigger level
        }

        private (short X, short Y, short Z) AccSample(uint n) => ((short)(n % 64 - 32), AccY, AccZ);

        /// <summary>STAT values (4,0) time, (1,1) state event, (1,2) trigger level, (1,3) deleted ID;
        /// entries 0 DeviceState [0,1], 1 RecordSaved [0,2], 2 Deleted [0,3], one chunk each.</summary>
        private static byte[] StatisticDescriptor() =>
        [
            4, 0, 3, 0, 0, 0, 0, 0,
            4, 0, 1, 1, 1, 2, 1, 3,
            0, 0, 2, 1, 0, 1,
            1, 0, 2, 1, 0, 2,
            2, 0, 2, 1, 0, 3,
        ];

        /// <summary>LTL values (4,0) time, (2,1) temperature; entry 0 Temperature [0,1], one chunk.</summary>
        private static byte[] LtlDescriptor() =>
        [
            2, 0, 1, 0, 0, 0, 0, 0,
            4, 0, 2, 1,
            0, 0, 2, 1, 0, 1,
        ];

        private static byte[] MakeDefaultConfig()
        {
            var c = new byte[ConfigSize];
            var s = c.AsSpan();
            CfsLog.Header("CONF", 1, 1, 0).CopyTo(s);
            Encoding.ASCII.GetBytes("Default").CopyTo(s[8..]);
            // Ramp: TickMS, IncVal, MaxVal
            BinaryPrimitives.WriteUInt32LittleEndian(s[72..], 1000);
            BinaryPrimitives.WriteUInt16LittleEndian(s[76..], 1);
            BinaryPrimitives.WriteUInt16LittleEndian(s[78..], 1000);
            // Acc low: range 4 g, 100 Hz, filter low, OSR 0, threshold, 128 points, no fixed rate, pad
            new byte[] { 1, 0x08, 1, 0, 10, 2, 0, 0 }.CopyTo(s[80..]);
            // Record: 100.0 Hz, 512 entries, sensor flags acc, ramp, trigger
            BinaryPrimitives.WriteUInt16LittleEndian(s[88..], 1000);
            BinaryPrimitives.WriteUInt16LittleEndian(s[90..], 512);
            s[92] = 0x0E;
            // Trigger (mG / ms)
            ushort[] trigger = [2000, 1000, 500, 100, 1000, 3000, 5000, 200];
            for (int i = 0; i < trigger.Length; i++) BinaryPrimitives.WriteUInt16LittleEndian(s[(94 + 2 * i)..], trigger[i]);
            // Device: gain, offset, pad
            BinaryPrimitives.WriteUInt16LittleEndian(s[110..], 1000);
            // Long-term log: no start/stop time, alarm max 40 C, min -10 C, delta 0.5 C, polling 60 s x 10
            BinaryPrimitives.WriteInt16LittleEndian(s[124..], 4000);
            BinaryPrimitives.WriteUInt16LittleEndian(s[126..], 1);
            BinaryPrimitives.WriteInt16LittleEndian(s[128..], -1000);
            BinaryPrimitives.WriteUInt16LittleEndian(s[130..], 1);
            BinaryPrimitives.WriteUInt16LittleEndian(s[132..], 50);
            BinaryPrimitives.WriteUInt16LittleEndian(s[134..], 60);
            BinaryPrimitives.WriteUInt16LittleEndian(s[136..], 10);
            s[138] = 1;
            return c;
        }

        /// <summary>Sensor descriptors of the records and the live stream: u16 ID, u8 DataSize, u8 ConfigSize, config.</summary>
        private byte[] SensorDescriptors(IEnumerable<(ushort Id, byte DataSize, int ConfigOffset, byte ConfigSize)> sensors)
        {
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            foreach (var sensor in sensors)
            {
                w.Write(sensor.Id); w.Write(sensor.DataSize); w.Write(sensor.ConfigSize);
                w.Write(ActiveConfig, sensor.ConfigOffset, sensor.ConfigSize);
            }
            return ms.ToArray();
        }

        /// <summary>The stream configuration: "SCfg" 1.0.0, u8 count, descriptors.</summary>
        public byte[] StreamConfig()
        {
            var desc = SensorDescriptors(Sensors);
            var data = new byte[9 + desc.Length];
            SensorConfigVersion.CopyTo(data, 0);
            data[8] = (byte)Sensors.Count;
            desc.CopyTo(data, 9);
            return data;
        }

        /// <summary>One sample set: per sensor its index and its sample (tick, acc X/Y/Z, temperature).</summary>
        public byte[] NextSampleSet()
        {
            uint n = SampleCount++;
            if (AccEnabled)
            {
                AccCountIrq1++;
                if (n % 8 == 7) AccCountIrq2++;
            }
            var data = new byte[13];
            var s = data.AsSpan();
            s[0] = 0;
            BinaryPrimitives.WriteUInt16LittleEndian(s[1..], Tick);
            s[3] = 1;
            var (x, y, z) = AccSample(n);
            BinaryPrimitives.WriteInt16LittleEndian(s[4..], x);
            BinaryPrimitives.WriteInt16LittleEndian(s[6..], y);
            BinaryPrimitives.WriteInt16LittleEndian(s[8..], z);
            s[10] = 2;
            BinaryPrimitives.WriteInt16LittleEndian(s[11..], TemperatureCentiDeg);
            return data;
        }

        /// <summary>The record memory: "SCfg" 1.0.0, record config, sensor descriptors, then the record area:
        /// each record from a 4096-byte boundary counted from the area's start, padded with 0xFF.</summary>
        public byte[] RecordImage()
        {
            using var ms = new MemoryStream();
            ms.Write(SensorConfigVersion);
            ms.Write(ActiveConfig, 88, 6);
            ms.WriteByte((byte)RecordSensors.Length);
            ms.Write(SensorDescriptors(RecordSensors.Select(s => (s.Id, s.DataSize, s.ConfigOffset, s.ConfigSize))));
            long area = ms.Length;
            foreach (var record in Records)
            {
                ms.Write(record);
                while ((ms.Length - area) % RecordBlockSize != 0) ms.WriteByte(0xFF);
            }
            return ms.ToArray();
        }

        /// <summary>u32 DeployTime, BatteryTime, SleepTime, ServiceTime, RecCount after the log version and "CFSY" 1.0.0.</summary>
        public byte[] Counters()
        {
            var data = new byte[36];
            LogVersion.CopyTo(data, 0);
            CfsLog.CfsHeader.CopyTo(data, 8);
            uint[] values = [DeployTime, BatteryTime, SleepTime, ServiceTime, (uint)Records.Count];
            for (int i = 0; i < values.Length; i++) BinaryPrimitives.WriteUInt32LittleEndian(data.AsSpan(16 + 4 * i), values[i]);
            return data;
        }
    }

    public sealed partial class EmulatedDevice
    {
        // Mirrors of ApplicationProtocol's command codes.
        public const byte GrpConfig = 0x01, GrpRecord = 0x02, GrpStatistic = 0x03, GrpLTL = 0x04,
            GrpDevice = 0x05, GrpDeviceData = 0x06, GrpMemory = 0x07, GrpSensor = 0x08;

        /// <summary>The application memory (service mode commands).</summary>
        public ApplicationState Application { get; } = new();

        partial void InstallGroups()
        {
            RegisterGroup(GrpConfig, HandleConfig, DeviceState.ServiceModeId);
            RegisterGroup(GrpRecord, HandleRecord, DeviceState.ServiceModeId);
            RegisterGroup(GrpStatistic, HandleStatistic, DeviceState.ServiceModeId);
            RegisterGroup(GrpLTL, HandleLTL, DeviceState.ServiceModeId);
            RegisterGroup(GrpDevice, HandleDevice, DeviceState.ServiceModeId);
            RegisterGroup(GrpDeviceData, HandleDeviceData, DeviceState.ServiceModeId);
            RegisterGroup(GrpMemory, HandleMemory, DeviceState.ServiceModeId);
            RegisterGroup(GrpSensor, HandleSensor, DeviceState.ServiceModeId);
            InstallUpdaterGroups();
        }

        /// <summary>Extension point for the updater command groups.</summary>
        partial void InstallUpdaterGroups();

        /// <summary>A trigger event of this device (<see cref="ApplicationState.SaveRecord"/>).</summary>
        public void SaveRecord()
        {
            lock (Application) Application.SaveRecord(SerialNumber, State.ApplVersion.ToBytes());
        }

        /// <summary>
        /// What a device in use holds, put there by its own recording and logging: a day of long-term-log temperatures
        /// at the configured sample time (polling x multiplier), a record, an erase of the records, two more records.
        /// </summary>
        public void FillAsInUse()
        {
            var app = Application;
            uint start = app.Now, sampleTime = (uint)app.ConfigU16(134) * app.ConfigU16(136);
            for (uint i = 0; i < 144; i++)
            {
                app.SetClock(start + i * sampleTime);
                app.TemperatureCentiDeg = (short)(2000 + 300 * Math.Sin(i * Math.PI / 72));
                app.LogTemperature();
                if (i is 30 or 90 or 120) SaveRecord();
                if (i == 60) app.EraseRecords();
            }
        }

        private static DeviceReply Invalid(uint code = DeviceErrors.InvalidPayload) => throw new DeviceErrorException(code);

        private static DeviceReply NotImplemented() => DeviceReply.Error(DeviceErrors.NotImplemented);

        private static byte[] U16(ushort value) => BitConverter.GetBytes(value);

        private static byte[] U32(uint value) => BitConverter.GetBytes(value);

        private static (uint Address, uint Size) AddressSize(byte[] payload)
            => payload.Length == 8
                ? (BinaryPrimitives.ReadUInt32LittleEndian(payload), BinaryPrimitives.ReadUInt32LittleEndian(payload.AsSpan(4)))
                : throw new DeviceErrorException(DeviceErrors.InvalidPayload);

        private static void CheckRange(byte[] memory, uint address, uint size)
        {
            if ((ulong)address + size > (ulong)memory.Length) throw new DeviceErrorException(DeviceErrors.InvalidPayload);
        }

        /// <summary>Frames of at most one payload each; the link layer splits them further.</summary>
        private static IEnumerable<byte[]> Chunks(byte[] data, int size = 4096)
        {
            for (int offset = 0; offset < data.Length; offset += size) yield return data[offset..Math.Min(data.Length, offset + size)];
        }

        private DeviceReply HandleConfig(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                switch (r.Sub)
                {
                    case 0x00: return DeviceReply.Answer(app.ConfigVersion);
                    case 0x01: return DeviceReply.Answer(app.ActiveConfig);
                    case 0x02:
                        string magic = r.Payload.Length >= 4 ? Encoding.ASCII.GetString(r.Payload, 0, 4) : "";
                        if ((r.Payload.Length != ApplicationState.ConfigSize && r.Payload.Length != ApplicationState.ConfigSizeNoLtl)
                            || (magic != "CONF" && magic != "CFHI")) return Invalid();
                        app.ActiveConfig = r.Payload;
                        return DeviceReply.Answer();
                    case 0x03:
                        app.StoredConfig = (byte[])app.ActiveConfig.Clone();
                        app.Statistics.Add(app.StatEntry(0x00, 0x50)); // ConfigChanged
                        return DeviceReply.Answer();
                    case 0x04:
                        if (app.StoredConfig is null) return DeviceReply.Error(DeviceErrors.Failed);
                        app.ActiveConfig = (byte[])app.StoredConfig.Clone();
                        return DeviceReply.Answer(app.ActiveConfig);
                    case 0x05:
                        app.ActiveConfig = (byte[])app.DefaultConfig.Clone();
                        return DeviceReply.Answer(app.ActiveConfig);
                    case 0x06:
                        app.StoredConfig = null;
                        return DeviceReply.Answer();
                    default: return NotImplemented();
                }
            }
        }

        private DeviceReply HandleRecord(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                switch (r.Sub)
                {
                    case 0x00: return DeviceReply.Answer(app.RecordVersion);
                    case 0x01: return DeviceReply.Stream(Chunks(app.RecordImage()));
                    case 0x02:
                    case 0x03:
                        app.EraseRecords();
                        return DeviceReply.Answer();
                    default: return NotImplemented();
                }
            }
        }

        private DeviceReply HandleStatistic(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                switch (r.Sub)
                {
                    case 0x00: return DeviceReply.Answer(app.LogVersion);
                    case 0x01: return DeviceReply.Stream(Chunks(app.Statistics.Image()));
                    case 0x02: return DeviceReply.Answer(app.Counters());
                    case 0x03:
                        return r.Param switch
                        {
                            0x00 => DeviceReply.Answer(ApplicationState.MemoryInfo(app.CounterSectors, app.CounterUsedSectors)),
                            0x01 => DeviceReply.Answer(app.Statistics.MemoryInfo()),
                            0x02 => DeviceReply.Answer(ApplicationState.MemoryInfo(app.AlarmStateSectors, app.AlarmStateUsedSectors)),
                            _ => Invalid(DeviceErrors.InvalidReq),
                        };
                    case 0x04:
                        byte target = (byte)r.Param, mode = (byte)(r.Param >> 8);
                        if (mode != 0x00) return Invalid(DeviceErrors.InvalidReq);
                        switch (target)
                        {
                            case 0x00:
                                app.Statistics.FreeFullSectors();
                                app.Statistics.Add(app.StatEntry(0x02, 0x34)); // Deleted: Statistics, all but current
                                break;
                            case 0x01:
                                app.CounterUsedSectors = 1;
                                app.Statistics.Add(app.StatEntry(0x02, 0x24)); // Deleted: Counters, all but current
                                break;
                            default: return Invalid(DeviceErrors.InvalidReq);
                        }
                        return DeviceReply.Answer();
                    default: return NotImplemented();
                }
            }
        }

        private DeviceReply HandleLTL(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                switch (r.Sub)
                {
                    case 0x00: return DeviceReply.Stream(Chunks(app.LongTermLog.Image()));
                    case 0x01: return r.Param == 0x03 ? DeviceReply.Answer(app.LongTermLog.MemoryInfo()) : Invalid(DeviceErrors.InvalidReq);
                    default: return NotImplemented();
                }
            }
        }

        private DeviceReply HandleDevice(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                switch (r.Sub)
                {
                    case 0x00: return DeviceReply.Answer([app.HardwareFlags]);
                    case 0x01: return DeviceReply.Answer(U16(app.UBattRaw));
                    case 0x02: return DeviceReply.Answer(U32(app.Now));
                    case 0x03:
                        if (r.Payload.Length != 4) return Invalid();
                        app.SetClock(BinaryPrimitives.ReadUInt32LittleEndian(r.Payload));
                        app.Statistics.Add(app.StatEntry(0x00, 0x40)); // TimeSet
                        return DeviceReply.Answer();
                    case 0x04:
                        app.LedEnable = (r.Param & 0x01) != 0;
                        app.Led0 = (r.Param & 0x02) != 0;
                        app.Led1 = (r.Param & 0x04) != 0;
                        return DeviceReply.Answer();
                    case 0x05:
                        return DeviceReply.Answer([.. U16((ushort)app.CurrentErrors.Count),
                            .. U16((ushort)(app.OlderErrors.Count + app.CurrentErrors.Count))]);
                    case 0x06: return DeviceReply.Answer(ErrorList(app.CurrentErrors));
                    case 0x07: return DeviceReply.Answer(ErrorList(app.OlderErrors.Concat(app.CurrentErrors)));
                    default: return NotImplemented();
                }
            }
        }

        /// <summary>The newest errors that fit one answer, 8 bytes each.</summary>
        private byte[] ErrorList(IEnumerable<(uint Time, ushort Code, ushort Param)> errors)
        {
            var list = errors.ToArray();
            list = list[Math.Max(0, list.Length - State.MaxPayloadSize / 8)..];
            var data = new byte[list.Length * 8];
            for (int i = 0; i < list.Length; i++)
            {
                BinaryPrimitives.WriteUInt32LittleEndian(data.AsSpan(8 * i), list[i].Time);
                BinaryPrimitives.WriteUInt16LittleEndian(data.AsSpan(8 * i + 4), list[i].Code);
                BinaryPrimitives.WriteUInt16LittleEndian(data.AsSpan(8 * i + 6), list[i].Param);
            }
            return data;
        }

        private DeviceReply HandleDeviceData(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                if (r.Param > 0x01) return Invalid(DeviceErrors.InvalidReq);
                var part = app.DataFlash.AsSpan(r.Param * ApplicationState.DeviceDataPartSize, ApplicationState.DeviceDataPartSize);
                switch (r.Sub)
                {
                    case 0x00:
                        if (r.Payload.Length != 2) return Invalid();
                        ushort length = BinaryPrimitives.ReadUInt16LittleEndian(r.Payload);
                        if (length > part.Length || length > State.MaxPayloadSize) return Invalid();
                        return DeviceReply.Answer(part[..length].ToArray());
                    case 0x01:
                        if (r.Payload.Length > part.Length) return Invalid();
                        part.Fill(0xFF);
                        r.Payload.CopyTo(part);
                        return DeviceReply.Answer();
                    default: return NotImplemented();
                }
            }
        }

        private DeviceReply HandleMemory(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                byte[] memory = r.Sub < 0x03 ? app.DataFlash : app.Flash;
                switch (r.Sub)
                {
                    case 0x00 when r.Payload.Length == 0:
                        // Without address: the device data area (factory and user data).
                        Array.Fill(memory, (byte)0xFF, 0, ApplicationState.DeviceDataAreaSize);
                        return DeviceReply.Answer();
                    case 0x00:
                    case 0x03:
                    {
                        var (address, size) = AddressSize(r.Payload);
                        CheckRange(memory, address, size);
                        Array.Fill(memory, (byte)0xFF, (int)address, (int)size);
                        return DeviceReply.Answer();
                    }
                    case 0x01:
                    case 0x04:
                    {
                        if (r.Payload.Length < 4) return Invalid();
                        uint address = BinaryPrimitives.ReadUInt32LittleEndian(r.Payload);
                        CheckRange(memory, address, (uint)r.Payload.Length - 4);
                        r.Payload.AsSpan(4).CopyTo(memory.AsSpan((int)address));
                        return DeviceReply.Answer();
                    }
                    case 0x02:
                    case 0x05:
                    {
                        var (address, size) = AddressSize(r.Payload);
                        CheckRange(memory, address, size);
                        return DeviceReply.Stream(Chunks(memory[(int)address..(int)(address + size)]));
                    }
                    default: return NotImplemented();
                }
            }
        }

        private DeviceReply HandleSensor(DeviceRequest r)
        {
            var app = Application;
            lock (app)
            {
                switch (r.Sub)
                {
                    case 0x00: return DeviceReply.Answer(app.StreamConfig());
                    case 0x01: return DeviceReply.Stream(LiveSamples());
                    case 0x02: return DeviceReply.Answer(app.NextSampleSet());
                    case 0x03: app.AccEnabled = r.Param != 0; return DeviceReply.Answer();
                    case 0x04: return DeviceReply.Answer(U32(app.AccCountIrq1));
                    case 0x05: return DeviceReply.Answer(U32(app.AccCountIrq2));
                    case 0x06: app.AccCountIrq1 = app.AccCountIrq2 = 0; return DeviceReply.Answer();
                    case 0x07:
                        app.AccEnabled = false;
                        app.AccCountIrq1 = app.AccCountIrq2 = 0;
                        return DeviceReply.Answer();
                    default: return NotImplemented();
                }
            }
        }

        /// <summary>Sample sets about every 10 ms, eight per frame, until the host stops the stream.</summary>
        private IEnumerable<byte[]> LiveSamples()
        {
            while (true)
            {
                Thread.Sleep(10);
                using var ms = new MemoryStream();
                lock (Application)
                {
                    for (int i = 0; i < 8; i++) ms.Write(Application.NextSampleSet());
                }
                yield return ms.ToArray();
            }
        }
    }
}
