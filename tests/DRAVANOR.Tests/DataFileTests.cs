/*
 * Round-trips the 002 data formats through the library's own writers and readers and checks the
 * result field by field or byte for byte. Byte images are either built by hand with BinaryWriter
 * or taken from the emulated ApplicationState. The file tests open a session on the emulated FTDI
 * bus with DeviceTests.OpenAsync and preload the emulator's memory. They then export through the
 * device handler and parse the file back with the versions read from the same device. Some tests
 * rewrite sector files afterwards to see how the readers treat cut or reduced input.
 */
using System.Text;
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;
using DRAVANOR.SerialIf.FTDI.D2XX.Emulation;

namespace DRAVANOR.Tests;

using MobileSens = DRAVANOR.MobileSens.SerialIf.MobileSens;

/// <summary>
/// 002 data and files: configuration blocks, record memory, log images, and the .ms_cfg, .ms_pri and
/// .ms_setup files, written and read through the 002 entry points.
/// </summary>
[Collection("FTD2XX bus")]
public class DataFileTests
{
    /// <summary>
    /// One temp folder for the whole class, created when the class is first used; every test writes
    /// its files here and nothing here deletes them.
    /// </summary>
    private static readonly string Dir = Directory.CreateTempSubdirectory("data002").FullName;

    /// <summary>
    /// Every part holds non-default values, so a field that is lost or shifted in a round trip
    /// changes the bytes; with incLtl false the long-term-log part is left out of the block (116
    /// instead of 144 bytes, asserted below).
    /// </summary>
    private static ConfigLow SampleLow(bool incLtl = true) => new(
        new RampConfig { TickMS = 250, IncVal = 3, MaxVal = 900 },
        new AccLowConfig { Range = AccLowConfig.eRange.Range_8G, DataRate = AccLowConfig.eDataRate.DataRate_400HZ, Filt1BW = AccLowConfig.eFilt1BW.High,
            OversamplingRate = AccLowConfig.eOversamplingRate.OSR_2, Threshold_Mpss = ConfigExtensions.ToAccLowThreshold(25),
            NumOfPoints = AccLowConfig.eNumOfPoints.NumOfPoints_256, FixDataRate = true },
        new RecordConfig { Freq_10thHz = 4000, NumEntries = 3, SensorFlags = [0x0A, 0x00] },
        new TriggerConfig { AlarmThreshold_Mpss = ConfigExtensions.ConvertUnitMilliGToMpss(2000), TrgThreshold_Mpss = ConfigExtensions.ConvertUnitMilliGToMpss(1000),
            HoldThreshold_Mpss = ConfigExtensions.ConvertUnitMilliGToMpss(500), TrgThresholdTime_Ms = 10, HoldTime_Ms = 1000,
            Lvl1_Mpss = ConfigExtensions.ConvertUnitMilliGToMpss(3000), Lvl2_Mpss = ConfigExtensions.ConvertUnitMilliGToMpss(5000), Lvl2Window_Ms = 200 },
        new DeviceConfig { GainCorr = 1000, OffsetCorr = 7 },
        new LTLConfig { StartTimeStamp = 757382400, StopTimeStamp = 757468800, AlarmTempMaxDegCelcius = 40, AlarmTempMinDegCelcius = -10,
            DeltaTempDegCelcius = 0.5, PollingTimeSec = 60, SampleTimeSec = 600, AlarmMaxSampleTimeSec = 60, AlarmMinSampleTimeSec = 120,
            EnableLtl = true, UseStartTimestamp = true },
        incLtl) { Name = "Bridge" };

    /// <summary>
    /// The writer is disposed before ToArray, which flushes it; MemoryStream.ToArray still works
    /// after the stream is closed.
    /// </summary>
    private static byte[] Block(Configuration config)
    {
        using var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms)) { w.Write(config); }
        return ms.ToArray();
    }

    [Fact]
    public void ConfigBlock_LowHighAndWithoutLtl_ReadBackAsWritten()
    {
        var high = new ConfigHigh(new RampConfig { TickMS = 5 }, new AccHighConfig { Flags = [0x05], DataRate = AccHighConfig.eDataRate.DataRate_3200HZ,
            FreqLowPass = AccHighConfig.eLowPassBandwidth.LowPassBandwidth_1600HZ, FreqHighPass = AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_2,
            ActThreshold_Mpss = ConfigExtensions.ConvertUnit10ThGToMpss(30), ActTime_Ms = 12 }, new RecordConfig { Freq_10thHz = 32000 },
            new TriggerConfig(), new DeviceConfig(), new LTLConfig { PollingTimeSec = 30, SampleTimeSec = 90 }, true) { Name = "High" };

        // Three cases: low with LTL, high with LTL and low without. Writing the parsed config
        // again must give the same bytes, so any field the parser drops or the writer reorders
        // shows up as a difference.
        foreach (Configuration config in new Configuration[] { SampleLow(), high, SampleLow(incLtl: false) })
        {
            byte[] block = Block(config);
            Configuration read = ConfigExtensions.ParseConfig(block);
            Assert.Equal(config.GetType(), read.GetType());
            Assert.Equal(config.IncLtl ? 144 : 116, block.Length);
            Assert.Equal(config.IncLtl, read.IncLtl);
            Assert.Equal(block, Block(read));
        }

        var low = (ConfigLow)ConfigExtensions.ParseConfig(Block(SampleLow()));
        var acc = (AccLowConfig)low.Acc;
        Assert.Equal(("Bridge", AccLowConfig.eRange.Range_8G, AccLowConfig.eDataRate.DataRate_400HZ, AccLowConfig.eFilt1BW.High, 600u, (ushort)10),
            (low.Name, acc.Range, acc.DataRate, acc.Filt1BW, low.LTL.SampleTimeSec, low.Trigger.TrgThresholdTime_Ms));
        // The threshold is a converted double, so only 6 decimals are compared.
        Assert.Equal(ConfigExtensions.ConvertUnit10ThGToMpss(30), ((AccHighConfig)ConfigExtensions.ParseConfig(Block(high)).Acc).ActThreshold_Mpss, 6);
    }

    /// <summary>"RECO" 1.1.0 record with an AccLow (static config: range, rate, filter, OSR) and a trigger signal.</summary>
    private static byte[] RecordBytes(ConfigLow config, ushort number, (short X, short Y, short Z, int Trg, int Hold)[] samples)
    {
        var acc = (AccLowConfig)config.Acc;
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        w.Write(new Header(MagicNumber.FromString("RECO"), new Version(1, 1, 0)));
        w.Write(757382400u + number);
        w.WriteAsZeroTermString("MS200042", 16);
        w.Write(new VersionExt("MobSenS", 1, 2, 3, "APPL"));
        // Read back below: 1234 as MaxTriggerValue, number as RecordNumber and samples.Length as
        // NumberOfEntries.
        ushort[] fields = [1234, 2, config.Record.Freq_10thHz, number, (ushort)samples.Length, 1, 0];
        foreach (ushort f in fields) w.Write(f);
        // Read back as Temp100thDeg 2350.
        w.Write((short)2350);
        // One descriptor per signal; its middle byte matches the bytes each entry writes for that
        // signal: 6 for three u16 acc values and 8 for two int32 trigger values.
        w.Write((ushort)Sensors.AccLowID); w.Write((byte)6); w.Write((byte)4);
        w.Write(Sensors.TrgID); w.Write((byte)8); w.Write((byte)16);
        w.Write(new[] { (byte)acc.Range, (byte)acc.DataRate, ConfigExtensions.AccLowFilt1BWToByte(acc.Filt1BW), (byte)acc.OversamplingRate });
        w.Write(config.Trigger);
        w.Write(0u);
        foreach (var s in samples)
        {
            // Acc values are kept as 12-bit two's complement: -1 becomes 0xFFF and -2048 becomes
            // 0x800, and the sensor must sign-extend them back (asserted as -lsb and -2048·lsb).
            w.Write((ushort)(s.X & 0xFFF)); w.Write((ushort)(s.Y & 0xFFF)); w.Write((ushort)(s.Z & 0xFFF));
            w.Write(s.Trg); w.Write(s.Hold);
        }
        while (ms.Length % 4 != 0) w.Write((byte)0);
        w.Write(0u);
        return ms.ToArray();
    }

    [Fact]
    public void RecordMemory_ParsedAndSensorsDecoded()
    {
        var config = SampleLow();
        using var ms = new MemoryStream();
        // leaveOpen keeps ms usable for parsing after the writer is disposed.
        using (var w = new BinaryWriter(ms, Encoding.UTF8, true))
        {
            w.Write(Sensors.Header);
            w.Write(config.Record);
            w.Write((byte)2);
            w.Write(Sensors.AccLowID); w.Write((byte)6); w.Write((byte)7); w.Write((AccLowConfig)config.Acc);
            w.Write(Sensors.TrgID); w.Write((byte)8); w.Write((byte)16); w.Write(config.Trigger);
            // Records sit in 4096-byte slots counted from the end of the sensor list, with each
            // gap and the tail filled with 0xFF. Record 1 starts at offset 0 of this area and
            // record 2 at offset 4096, since each record is far shorter than a slot.
            long area = ms.Length;
            foreach (ushort n in new ushort[] { 1, 2 })
            {
                while ((ms.Length - area) % 4096 != 0) w.Write((byte)0xFF);
                w.Write(RecordBytes(config, n, [(-1, 0, 2047, 100, 400), (5, -2048, 1, -3, 8), (0, 0, 0, 0, 0)]));
            }
            while ((ms.Length - area) % 4096 != 0) w.Write((byte)0xFF);
        }
        ms.Position = 0;

        RecordData data = RecordStreamHelpers.ParseRecordData(ms).Value;
        Assert.Equal(config.Record.Freq_10thHz, data.Config.Freq_10thHz);
        Assert.Equal(new ushort[] { 1, 2 }, data.Records.Select(r => r.Header.RecordNumber));
        var record = data.Records[1];
        Assert.Equal(("MS200042", (ushort)1234, (ushort)3, true, (short)2350), (record.Header.DeviceSerial, record.Header.MaxTriggerValue,
            record.Header.NumberOfEntries, record.Header.IncTemp, record.Header.Temp100thDeg));

        ISensor[] sensors = SensorFactory.CreateSensors(data.Sensors);
        var accSensor = Assert.IsType<AccLowSensor>(sensors[0]);
        var trgSensor = Assert.IsType<TrgSensor>(sensors[1]);
        Assert.Equal(AccLowConfig.eRange.Range_8G, accSensor.Config!.Range);
        // The record-stream config alone gives the data rate that the software trigger reads.
        Assert.Equal(400, accSensor.DataRate);
        // Applies the record's own 4-byte static config (range, rate, filter, OSR) before any
        // value is converted.
        accSensor.ProcessStaticConfig(record.Signals[0].Config);
        // One count at ±8 g over 12 bits is 16 g · 9.80665 / 4096 ≈ 0.0383 m/s². So 2047 counts
        // give ≈ 78.41 m/s² and -2048 counts give ≈ -78.45 m/s².
        double lsb = 2 * 8 * 9.80665 / 4096;
        var (x, y, z) = accSensor.GetValue(record.Entries[0][0]);
        // x and z are rounded to 9 decimals and then compared within lsb·1e-6, so small float
        // noise in the conversion does not fail the test.
        Assert.Equal((-lsb, 0, 2047 * lsb), (Math.Round(x, 9), y, Math.Round(z, 9)), new TupleComparer(lsb * 1e-6));
        Assert.Equal(-2048 * lsb, accSensor.GetValue(record.Entries[1][0]).Item2, 9);
        Assert.Equal(config.Trigger.TrgThresholdTime_Ms, trgSensor.Config!.TrgThresholdTime_Ms);
    }

    /// <summary>
    /// Equality within a tolerance is not transitive, so no real hash could agree with it; the
    /// constant 0 sends every comparison to Equals.
    /// </summary>
    private sealed class TupleComparer(double tolerance) : IEqualityComparer<(double, double, double)>
    {
        public bool Equals((double, double, double) a, (double, double, double) b) =>
            Math.Abs(a.Item1 - b.Item1) <= tolerance && Math.Abs(a.Item2 - b.Item2) <= tolerance && Math.Abs(a.Item3 - b.Item3) <= tolerance;
        public int GetHashCode((double, double, double) obj) => 0;
    }

    [Fact]
    public void StatisticAndLtlImages_ParsedIntoLogsWithValues()
    {
        var app = new ApplicationState();
        app.SetClock(757382400);
        // Parsing these two entries gives three logs; the entry with 0x2A lands in the log at
        // index 1, with the clock value as its first field.
        app.Statistics.Add(app.StatEntry(0x01, 0x2A));
        app.Statistics.Add(app.StatEntry(0x02, 0x10));
        StatisticLog[] stats = StatisticFactory.ParseStatisticLogs(new MemoryStream(app.Statistics.Image())).Value;
        Assert.Equal(new[] { "DeviceState", "RecordSaved", "Deleted" }, stats.Select(l => l.Name.Value));
        Device.LogEntry saved = stats[1].Records.Single().Entries.Single();
        Assert.Equal((object)757382400u, saved.Values[0].Value);
        Assert.Equal((object)(byte)0x2A, saved.Values[1].Value);
        Assert.Equal("Record", stats[2].Records[0].Entries[0].GetStrings(stats[2].Headers)[1].Text);

        // More entries than the 4 sectors hold: the oldest sectors are overwritten and reading
        // starts at the oldest one left; a set bit 7 starts a new record.
        const int total = 5 * CfsLog.ChunksPerSector + 10;
        for (int i = 0; i < total; i++)
        {
            byte[] entry = new byte[7];
            // Bit 7 is set on entries 0, 1000, 2000 and so on. Bytes 1..4 hold a timestamp and
            // bytes 5..6 hold the index as a short, which the asserts read back as Values[1].
            entry[0] = (byte)(i % 1000 == 0 ? 0x80 : 0x00);
            BitConverter.GetBytes(757382400u + (uint)i).CopyTo(entry, 1);
            BitConverter.GetBytes((short)i).CopyTo(entry, 5);
            app.LongTermLog.Add(entry);
        }
        StatisticLog ltl = LTLFactory.ParseLTLLogs(new MemoryStream(app.LongTermLog.Image())).Value.Single();
        // Index of the first entry still kept; every entry before it was overwritten.
        int oldest = total - app.LongTermLog.Entries.Count;
        Assert.Equal("Temperature", ltl.Name.Value);
        // There is one record per 1000-block, from the block that holds the oldest kept entry to
        // the block of the last entry; the kept part before the first set bit also counts as a
        // record. With total 5010 and oldest 1500, for example: 1 + 5009/1000 - 1500/1000 = 1 + 5
        // - 1 = 5.
        Assert.Equal(1 + (total - 1) / 1000 - oldest / 1000, ltl.Records.Length);
        Assert.Equal((object)(short)oldest, ltl.Records[0].Entries[0].Values[1].Value);
        Assert.Equal((object)(short)(total - 1), ltl.Records[^1].Entries[^1].Values[1].Value);
        // No kept entry is lost or counted twice across records.
        Assert.Equal(app.LongTermLog.Entries.Count, ltl.Records.Sum(r => r.Entries.Length));
    }

    /// <summary>
    /// The Assert.Equal calls below compare a fresh instance with the one read back, so they rely
    /// on value equality.
    /// </summary>
    private static DeviceVersionFeature Versions() => new(new VersionExt("SerialIf", 1, 0, 0), new VersionExt("MobSenS", 1, 0, 0, "SERV"),
        new VersionExt("MobSenA", 1, 2, 3), ConfigLow.DefHeader, new Header(MagicNumber.FromString("RECO"), new Version(1, 1, 0)),
        new Header(MagicNumber.FromString("STAT"), new Version(1, 0, 1)));

    [Fact]
    public async Task ConfigFile_WrittenFromTheDevice_LoadedAndRefusedForOtherVersions()
    {
        // Opens a session over the emulated FTDI bus; s.App is the emulator's application memory
        // that the export reads.
        await using var s = await DeviceTests.OpenAsync();
        var config = SampleLow();
        s.App.ActiveConfig = Block(config);
        string path = Path.Combine(Dir, config.GenFileName(".ms_cfg"));
        // The export runs inside the handler, which supplies the connected device; the file name
        // comes from the configuration.
        Assert.True((await s.Handler.Execute((d, t) => DeviceExportHelpers.CreateConfigFile(d, path, null!))).IsOk);
        // These are the versions the device reports, and ParseConfiguration checks the file
        // against them.
        DeviceVersionFeature versions = (await s.Handler.Execute((d, t) => DeviceExportHelpers.GetDeviceVersionFeatureAsync(d, null!))).Value;

        Assert.Equal(Block(config), Block(DeviceExportHelpers.ParseConfiguration(path, versions).Value));
        Assert.Equal("Bridge", DeviceExportHelpers.ParseConfigurationFile(path, versions).Value.Name);
        // Only the expected config header differs, and that alone makes the file refused.
        var other = versions with { ConfigVersion = ConfigLow.DefHeaderWithoutLtl };
        Assert.True(DeviceExportHelpers.ParseConfiguration(path, other).IsError);
    }

    [Fact]
    public async Task PriFile_ExportOfTheDevice_ParsesToTheSameData()
    {
        await using var s = await DeviceTests.OpenAsync();
        var app = s.App;
        var config = SampleLow();
        app.ActiveConfig = Block(config);
        app.SetClock(757382400);
        app.Records.Add(RecordBytes(config, 1, [(-1, 0, 2047, 100, 400), (5, -2048, 1, -3, 8)]));
        app.Statistics.Add(app.StatEntry(0x01, 0x2A));
        // 0x80 starts a record, 01 02 03 04 is the timestamp, and 2E 09 is the short read back
        // below as 0x092E.
        app.LongTermLog.Add([0x80, 1, 2, 3, 4, 0x2E, 0x09]);
        // DeployTime comes back as the first counter, 123.
        app.DeployTime = 123;
        var factory = new DeviceDataFactory(DeviceDataFactoryHelpers.DeviceFlags_Generate(false), "MS300001", "T-17",
            new DateOnly(2024, 5, 6), new VersionExt("MobSenP", 1, 0, 0), "A-1", "A-2", "C-3");
        var user = new DeviceDataUser("Customer", "Bridge sensor", "No. 4", new DateOnly(2025, 1, 2), "text");
        // Factory and user data are written to the device first, so the export has to read them
        // back from it.
        Assert.True((await s.Handler.Execute((d, t) => d.ApplProto!.DeviceDataFactoryWriteAsync(factory))).IsOk);
        Assert.True((await s.Handler.Execute((d, t) => d.ApplProto!.DeviceDataUserWriteAsync(user))).IsOk);
        var pri = new PriInfo(new DateTime(2025, 2, 3, 4, 5, 6, DateTimeKind.Utc), new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), "Tester", "export");
        string path = Path.Combine(Dir, $"{s.Emu.SerialNumber}.ms_pri");

        Assert.True((await s.Handler.Execute((d, t) => DeviceExportHelpers.CreatePriFile(d, path, pri, null!))).IsOk);
        DeviceVersionFeature versions = (await s.Handler.Execute((d, t) => DeviceExportHelpers.GetDeviceVersionFeatureAsync(d, null!))).Value;
        IControlData data = DeviceExportHelpers.ParsePriFile(path, versions).Value.Data;

        Assert.Equal(pri, data.Get<PriInfoFeature>().PriInfo);
        var records = data.Get<RecordFeature>();
        // RawData must equal the emulator's whole record image, not just the parsed records.
        Assert.Equal(app.RecordImage(), records.RawData);
        Assert.Equal((ushort)2, records.RecordData.Records.Single().Header.NumberOfEntries);
        var logs = data.Get<LogFeature>();
        Assert.Equal((object)(byte)0x2A, logs.Statistics[1].Records.Single().Entries.Single().Values[1].Value);
        Assert.Equal((object)(short)0x092E, logs.LTLs.Single().Records.Single().Entries.Single().Values[1].Value);
        Assert.Equal(new StatisticCounters(123, app.BatteryTime, app.SleepTime, app.ServiceTime, 1), logs.Counters);
        Assert.Equal(app.LongTermLog.MemoryInfo(), logs.LTLMemInfoRaw);
        Assert.Equal(app.Statistics.MemoryInfo(), logs.StatMemInfoRaw);
        Assert.Equal(ApplicationState.MemoryInfo(app.CounterSectors, app.CounterUsedSectors), logs.CountMemInfoRaw);
        Assert.Equal(ApplicationState.MemoryInfo(app.AlarmStateSectors, app.AlarmStateUsedSectors), logs.AlarmStateMemInfoRaw);
        Assert.Equal(Block(config), data.Get<ConfigFeature>().ConfigurationRaw);
        var info = data.Get<DeviceInfoFeature>();
        Assert.Equal((factory, user), (info.FactoryData, info.UserData));
        // The expected firmware info is the one held for the service mode in the emulator's state.
        var firmware = s.Emu.State.Modes[DeviceState.ServiceModeId].Firmware;
        Assert.Equal(new FirmwareInfo(firmware.Name, firmware.Device, firmware.Version, firmware.Date, firmware.Time, firmware.Revision),
            FirmwareInfoFactory.ReadFirmwareDataZeroTermStrings(info.FirmwareInfoRaw));

        // The configuration of a PRI file is refused for another device's versions.
        Assert.True(DeviceExportHelpers.ParseConfiguration(path, versions).IsOk);
        Assert.True(DeviceExportHelpers.ParseConfiguration(path, versions with { ApplVersion = new VersionExt("MobSenA", 9, 0, 0) }).IsError);

        // An older PRI file without the long-term log opens, and its data can be written again.
        string older = Path.Combine(Dir, $"{s.Emu.SerialNumber}_old.ms_pri");
        // Drops sub-sectors 0xA4 and 0xA5 of group sector 0x30. The file is then opened without
        // device versions and written again through the sector-file writer.
        File.WriteAllBytes(older, EditSubSectors(File.ReadAllBytes(path), 0x30, sub => sub.Type is not (0xA4 or 0xA5)));
        IControlData oldData = DeviceExportHelpers.ParsePriFile(older).Value.Data;
        Assert.Empty(oldData.Get<LogFeature>().LTLs);
        Assert.True(ControlDataWriter.Write(SectorFileControlFactory.CreateFromData(older, oldData, SectorFileType.PRI, null), null));

        // A PRI file whose record image is cut is refused, not opened without its records.
        string cut = Path.Combine(Dir, $"{s.Emu.SerialNumber}_cut.ms_pri");
        File.WriteAllBytes(cut, EditSubSectors(File.ReadAllBytes(path), 0x30, sub =>
        {
            // Keeps only the first 16 bytes of sub-sector 0x92.
            if (sub.Type == 0x92) sub.Payload = sub.Payload[..16];
            return true;
        }));
        Assert.True(DeviceExportHelpers.ParsePriFile(cut).IsError);

        // A device that does not give the long-term-log memory info fails the export.
        s.Emu.RegisterGroup(EmulatedDevice.GrpLTL, r => r.Sub == 0 ? DeviceReply.Stream(app.LongTermLog.Image().Chunk(4096))
            : DeviceReply.Error(DeviceErrors.Failed), DeviceState.ServiceModeId);
        Assert.True((await s.Handler.Execute((d, t) => DeviceExportHelpers.CreatePriFile(d, path, pri, null!))).IsError);
    }

    /// <summary>
    /// A sector file (stored as is) whose group sector <paramref name="group"/> keeps the sub-sectors
    /// that <paramref name="keep"/> keeps (it may change their payload). Layout: "SECF", u16, VersionExt, u8 type, u16 + brand,
    /// 3 option bytes, u32 body length, body of sectors (u8 type, u16 version, u32 length, payload).
    /// </summary>
    private static byte[] EditSubSectors(byte[] file, byte group, Func<RawSector, bool> keep)
    {
        // Counts the bytes before the brand length: "SECF", the u16, the VersionExt and the type
        // byte; the next line adds the u16 brand length, the brand itself and the 3 option bytes.
        int head = 4 + 2 + VersionExt.Size + 1;
        head += 2 + BitConverter.ToUInt16(file, head) + 3;
        // The old 4-byte body length is skipped and written anew below, because removing or
        // cutting sub-sectors changes it; Sectors also writes the group sector's new length.
        byte[] body = Sectors(file[(head + 4)..], s =>
        {
            if (s.Type == group) s.Payload = Sectors(s.Payload, keep);
            return true;
        });
        return [.. file.AsSpan(0, head), .. BitConverter.GetBytes((uint)body.Length), .. body];
    }

    private sealed class RawSector
    {
        public byte Type;
        public byte[] Version = [];
        public byte[] Payload = [];
    }

    /// <summary>The sectors of <paramref name="data"/> that <paramref name="keep"/> keeps (it may change their payload).</summary>
    private static byte[] Sectors(byte[] data, Func<RawSector, bool> keep)
    {
        using var ms = new MemoryStream();
        for (int pos = 0; pos < data.Length;)
        {
            // Each sector has a 7-byte head: type, 2 version bytes and a u32 length at offset 3. A
            // sector at 0 with length 20 puts the next one at 27.
            int length = (int)BitConverter.ToUInt32(data, pos + 3);
            var sector = new RawSector { Type = data[pos], Version = data[(pos + 1)..(pos + 3)], Payload = data[(pos + 7)..(pos + 7 + length)] };
            pos += 7 + length;
            if (!keep(sector)) continue;
            ms.WriteByte(sector.Type);
            ms.Write(sector.Version);
            // The length is written from the payload as keep left it, so a cut or emptied payload
            // gets a matching length.
            ms.Write(BitConverter.GetBytes((uint)sector.Payload.Length));
            ms.Write(sector.Payload);
        }
        return ms.ToArray();
    }

    [Fact]
    public void RecordStream_EmptyOrCutFile_InvalidRecordStream()
    {
        string empty = Path.Combine(Dir, "empty.msrd"), cut = Path.Combine(Dir, "cut.msrd");
        File.WriteAllBytes(empty, []);
        // A valid stream header followed by a single byte.
        File.WriteAllBytes(cut, [.. Sensors.Header.ToBytes(), 0x10]);

        // Empty, cut and header-only input all give the same error text.
        Assert.Equal("Invalid Record Stream", RecordStreamHelpers.ParseRecordDataAndRaw(empty).Error.Value);
        Assert.Equal("Invalid Record Stream", RecordStreamHelpers.ParseRecordDataAndRaw(cut).Error.Value);
        Assert.Equal("Invalid Record Stream", RecordStreamHelpers.ParseStreamData(new MemoryStream(Sensors.Header.ToBytes())).Error.Value);
    }

    /// <summary>The setup file of <paramref name="data"/> written as the setup editor saves it, then read as it opens it.</summary>
    private static IControlData SavedAndRead(string name, IControlData data)
    {
        string path = Path.Combine(Dir, SetupPackageExtensions.GenFileName(name));
        Assert.True(DeviceExportHelpers.CreateSetupFile(path, data, null!, (IProgressAction?)null).IsOk);
        // A null result from the reader ends in a NullReferenceException here and fails the test.
        return ControlDataReader.ReadSetupFile(path, new SetupSectorConverter { IgnoreErrors = true }, MobileSens.DeviceBrand, null)!.Data;
    }

    [Fact]
    public void SetupPackage_WrittenReadEditedAndSavedWithTheEdits()
    {
        var data = new ControlData(MobileSens.DeviceBrand);
        data.Replace(new SetupFeature(SetupPackage.Create("Bridge", true, "Setup of a bridge", "MS200042",
            new Version(1, 0, 0), new Version(2, 0, 0), null, null, false)));
        data.Replace(new ConfigFeature(SampleLow(), Block(SampleLow())));
        data.Replace(Versions());
        IControlData opened = SavedAndRead("Bridge", data);

        SetupPackage setup = opened.Get<SetupFeature>().Setup;
        Assert.Equal(("Bridge", true, "Setup of a bridge", "MS200042", new Version(1, 0, 0), new Version(2, 0, 0), false, false),
            (setup.Name, setup.HasConfiguration, setup.Description, setup.SerialNumber, setup.VersionMin, setup.VersionMax, setup.HasImage, setup.HasPlugin));
        Assert.Equal(Block(SampleLow()), opened.Get<ConfigFeature>().ConfigurationRaw);
        Assert.Equal(Versions(), opened.Get<DeviceVersionFeature>());

        // As the setup editor: the configuration is edited in place, then saved.
        Configuration edited = opened.Get<ConfigFeature>().Configuration;
        edited.Name = "Edited";
        edited.Record.Freq_10thHz = 1234;
        Configuration read = SavedAndRead("Edited", opened).Get<ConfigFeature>().Configuration;
        Assert.Equal(("Edited", (ushort)1234), (read.Name, read.Record.Freq_10thHz));
    }

    [Fact]
    public void SetupWithoutConfiguration_EditedAndSaved_ReadsBack()
    {
        // The application image as ASCII text from FirmwareTests.Hex at 0x08004000; the setup must
        // carry these bytes unchanged (asserted below).
        byte[] image = Encoding.ASCII.GetBytes(FirmwareTests.Hex((0x08004000,
            FirmwareTests.Image(FirmwareType.Application, FirmwareTests.AppVersion, FirmwareTests.AppInfo, 100))));
        var data = new ControlData(MobileSens.DeviceBrand);
        data.Replace(new SetupFeature(SetupPackage.Create("Update", false, null, null, null, null, image, null)));
        data.Replace(Versions());
        IControlData opened = SavedAndRead("Update", data);

        SetupPackage setup = opened.Get<SetupFeature>().Setup;
        // A new package with only the name changed and every other field taken from the one read,
        // as an editor would save it.
        opened.Replace(new SetupFeature(SetupPackage.Create("Update 2", setup.HasConfiguration, setup.Description, setup.SerialNumber,
            setup.VersionMin, setup.VersionMax, setup.ApplicationImageData, setup.PluginData)));
        IControlData read = SavedAndRead("Update 2", opened);

        SetupPackage readSetup = read.Get<SetupFeature>().Setup;
        Assert.Equal(("Update 2", false, true), (readSetup.Name, readSetup.HasConfiguration, readSetup.HasImage));
        Assert.Equal(image, readSetup.ApplicationImageData);
        // No configuration is added anywhere on the way through the two saves.
        Assert.False(read.TryGet<ConfigFeature>(out _));
        Assert.Equal(Versions(), read.Get<DeviceVersionFeature>());
    }
}
