using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;
using DRAVANOR.SerialIf;
using DRAVANOR.SerialIf.FTDI;
using DRAVANOR.SerialIf.FTDI.D2XX.Emulation;

namespace DRAVANOR.Tests;

using MobileSens = DRAVANOR.MobileSens.SerialIf.MobileSens;

/// <summary>
/// 002 as the program joins it: MobileSensDeviceCollector -> MobileSens -> DeviceTaskHandler -> ApplicationProtocol
/// and the 002 helpers, against a freshly attached emulated device.
/// </summary>
[Collection("FTD2XX bus")]
public class DeviceTests
{
    /// <summary>
    /// A counter shared by all tests. Interlocked.Increment gives each attach its own serial
    /// number, so a lookup by serial number never finds another test's device.
    /// </summary>
    private static int next;

    /// <summary>An emulated device (freshly attached unless given), opened through the collector, with its job queue.</summary>
    internal sealed record Setup(EmulatedDevice Emu, MobileSensDeviceCollector Collector, MobileSens Device, DeviceTaskHandler Handler, bool Own)
        : IAsyncDisposable
    {
        /// <summary>
        /// The emulated application state, which tests preset before a call or check after one.
        /// </summary>
        public ApplicationState App => Emu.Application;

        /// <summary>Runs a job on the device's ApplicationProtocol through the handler.</summary>
        public Task<T> Appl<T>(Func<ApplicationProtocol, Task<T>> job) => Handler.Execute((device, token) => job(device.ApplProto!));

        /// <summary>
        /// Abort comes first so that queued jobs end as cancelled rather than running against a
        /// closing device. Then the device is closed and the collector disposed. The device is
        /// unplugged only if this setup attached it, so the device attached at process start stays
        /// on the bus for other tests.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            Handler.Abort();
            await Device.CloseAsync();
            Collector.Dispose();
            if (Own)
            {
                UsbBus.Detach(Emu);
            }
        }
    }

    /// <summary>
    /// Own is true only when no device was handed in, so only freshly attached devices are detached
    /// on dispose.
    /// </summary>
    internal static async Task<Setup> OpenAsync(MobileSensMode mode = MobileSensMode.Service, EmulatedDevice? atStart = null)
    {
        // The serial number is MS2 followed by the counter padded to five digits; the third call,
        // for example, gives MS200003.
        var emu = atStart ?? UsbBus.Attach($"MS2{Interlocked.Increment(ref next):D5}");
        var collector = new MobileSensDeviceCollector(new FTDIHandleCollector());
        collector.Start();
        // Single relies on Start having listed the devices already on the bus; it throws if the
        // device is missing or listed twice.
        var device = collector.Devices.Single(d => d.SerialNumber == emu.SerialNumber);
        Assert.True((await device.OpenAsync(mode, null)).IsOk);
        return new Setup(emu, collector, device, new DeviceTaskHandler(device), atStart is null);
    }

    [Fact]
    public async Task Open_ServiceMode_GivesApplProto_AndReRaisesEventsWithTheDevice()
    {
        var emu = UsbBus.Attach($"MS2{Interlocked.Increment(ref next):D5}");
        using var collector = new MobileSensDeviceCollector(new FTDIHandleCollector());
        var added = new List<MobileSens>();
        // Subscribed before Start because the test reads added right after Start, so the devices
        // found at start must be reported through this event while Start runs.
        collector.CollectionChanged += (a, _) => added.AddRange(a);
        collector.Start();
        var device = added.Single(d => d.SerialNumber == emu.SerialNumber);
        var senders = new List<MobileSens>();
        // Records every sender, to check that device events are re-raised with this same
        // MobileSens instance as sender.
        device.DeviceEvent += (sender, _) => senders.Add(sender);

        Assert.True((await device.OpenAsync(MobileSensMode.Service, null)).IsOk);
        Assert.True(device.IsService && !device.IsUpdater);
        Assert.Equal(MobileSensMode.Service, MobileSensModeHelpers.GetMobileSensMode(device.Mode));
        Assert.NotNull(device.ApplProto);
        // After a service-mode open, the emulator's state must show mode id 0x01 with the mode
        // open.
        Assert.True(emu.State.ModeId == 0x01 && emu.State.ModeOpen);
        Assert.NotEmpty(senders);
        Assert.All(senders, s => Assert.Same(device, s));

        // Closing clears ApplProto, as the next line checks.
        await device.CloseAsync();
        Assert.Null(device.ApplProto);
        // No Setup is used here, so the test unplugs its device itself.
        UsbBus.Detach(emu);
    }

    [Fact]
    public async Task Versions_TheSixOfTheServiceMode()
    {
        await using var s = await OpenAsync();
        // A titled job gets an action group. The export helper reads the versions and counts each
        // read on the count action, which is expected to reach six.
        var (versions, count) = await s.Handler.Execute("Versions".ToFixedString(), async (device, token, group) =>
        {
            var action = group.AddCountAction("Get Device Versions".ToFixedString());
            var res = await DeviceExportHelpers.GetDeviceExportVersionAsync(device, action);
            return (res, ((DeviceTaskAction)action).Count);
        });
        Assert.Equal(6u, count);
        Assert.Equal(SerialIfProtocol.ProtoVersion, versions.Value.ProtoVersion);
        Assert.Equal(MobileSensModeHelpers.ServiceMode.Version, versions.Value.ServiceVersion);
        Assert.Equal(new VersionExt("MobSenS", 1, 0, 0, "APPL"), versions.Value.ApplVersion);
        Assert.Equal(ConfigLow.DefHeader, versions.Value.ConfigVersion);
        Assert.Equal(new Header(MagicNumber.FromString("RECO"), new Version(1, 1, 0)), versions.Value.RecordVersion);
        Assert.Equal(new Header(MagicNumber.FromString("STAT"), new Version(1, 0, 1)), versions.Value.LogVersion);
    }

    [Fact]
    public async Task Clock_SetThenGet()
    {
        await using var s = await OpenAsync();
        // Read-back may be up to two seconds later than the set time, because the device clock
        // keeps running between the two calls.
        var time = new DateTime(2025, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        Assert.True((await s.Appl(p => p.DeviceDateTimeSetAsync(time))).IsOk);
        var read = await s.Appl(p => p.DeviceDateTimeGetAsync());
        Assert.InRange((read.Value.ToDateTime() - time).TotalSeconds, 0, 2);
    }

    [Fact]
    public async Task Battery_InVolts()
    {
        await using var s = await OpenAsync();
        // A raw value of 3584 must read as 3.5 V, which is 1/1024 V per raw unit.
        s.App.UBattRaw = 3584;
        var raw = await s.Appl(p => p.DeviceUBattRawGetAsync());
        Assert.Equal(3.5, raw.Value.UBattRawToV(), 3);
    }

    [Fact]
    public async Task HardwareItems_FromTheFlags()
    {
        await using var s = await OpenAsync();
        // 0x05 sets bits 0 and 2. The test expects exactly two items, AS6221 then ADXL372, in that
        // order.
        s.App.HardwareFlags = 0x05;
        var items = await s.Appl(p => p.DeviceGetHWInfos());
        Assert.Equal(new[] { DeviceHWItem.AS6221, DeviceHWItem.ADXL372 }, items.Value);
    }

    [Fact]
    public async Task Leds_Set()
    {
        await using var s = await OpenAsync();
        // The three arguments map onto LedEnable, Led0 and Led1, in that order.
        Assert.True((await s.Appl(p => p.DeviceLEDSetAsync(true, false, true))).IsOk);
        Assert.True(s.App.LedEnable && !s.App.Led0 && s.App.Led1);
    }

    [Fact]
    public async Task DeviceErrors_InfoCurrentAndAll()
    {
        await using var s = await OpenAsync();
        // The emulated device already holds errors. After one more is added, the test expects two
        // current errors with the new one last, three errors in all, and an info of (2, 3).
        s.App.CurrentErrors.Add((757390000, 0x0305, 0x0001));
        var info = await s.Appl(p => p.GetDeviceErrorInfoAsync());
        var current = await s.Appl(p => p.GetDeviceErrorsAsync());
        var all = await s.Appl(p => p.GetAllDeviceErrorsAsync());
        Assert.Equal(new Device.DeviceErrorInfo(2, 3), info.Value);
        Assert.Equal(new Device.DeviceError(757390000, 0x0305, 0x0001), current.Value[^1]);
        Assert.Equal(2, current.Value.Length);
        Assert.Equal(3, all.Value.Length);
    }

    [Fact]
    public async Task Config_GetSetSaveLoadDefaultDelete()
    {
        await using var s = await OpenAsync();
        var config = (await s.Appl(p => p.ConfigGetAsync())).Value;
        Assert.Equal("Default", config.Name);

        config.Name = "Bridge";
        // Set changes only the working config. Save stores it, SetDefault returns the built-in
        // default named Default, and Load brings back the saved config.
        Assert.True((await s.Appl(p => p.ConfigSetAsync(config))).IsOk);
        Assert.Equal("Bridge", (await s.Appl(p => p.ConfigGetAsync())).Value.Name);
        Assert.True((await s.Appl(p => p.ConfigSaveAsync())).IsOk);

        Assert.Equal("Default", (await s.Appl(p => p.ConfigSetDefaultAsync())).Value.Name);
        Assert.Equal("Bridge", (await s.Appl(p => p.ConfigLoadAsync())).Value.Name);

        // After Delete, Load has nothing to restore and gives SerialIfError.Failed instead of a
        // config.
        Assert.True((await s.Appl(p => p.ConfigDeleteAsync())).IsOk);
        Assert.Equal(SerialIfError.Failed, (await s.Appl(p => p.ConfigLoadAsync())).Error);
    }

    [Fact]
    public async Task DeviceData_BlankIsNoData_WriteReadErase()
    {
        await using var s = await OpenAsync();
        // Blank device data reads as FileNotFound, not as an empty record.
        Assert.Equal(SerialIfError.FileNotFound, (await s.Appl(p => p.DeviceDataUserGetAsync())).Error);
        Assert.Equal(SerialIfError.FileNotFound, (await s.Appl(p => p.DeviceDataFactoryGetAsync())).Error);

        var user = new DeviceDataUser("ACME", "Crane 4", "D-17", new DateOnly(2024, 5, 6), "north side");
        var factory = new DeviceDataFactory(0xFFFFFFFE, "SN123", "TR9", new DateOnly(2023, 1, 2),
            new VersionExt("MobSenS", 1, 2, 3, "PROD"), "A-1", "B-2", "C-3");
        Assert.True((await s.Appl(p => p.DeviceDataUserWriteAsync(user))).IsOk);
        Assert.True((await s.Appl(p => p.DeviceDataFactoryWriteAsync(factory))).IsOk);
        Assert.Equal(user, (await s.Appl(p => p.DeviceDataUserGetAsync())).Value);
        Assert.Equal(factory, (await s.Appl(p => p.DeviceDataFactoryGetAsync())).Value);

        // Erase clears both records; here the user record is checked to be gone again.
        Assert.True((await s.Appl(p => p.DeviceDataEraseAsync())).IsOk);
        Assert.Equal(SerialIfError.FileNotFound, (await s.Appl(p => p.DeviceDataUserGetAsync())).Error);
    }

    /// <summary>
    /// Runs once on the internal data flash and once on the external flash.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Memory_WriteReadErase(bool external)
    {
        await using var s = await OpenAsync();
        // Each byte is i * 7 truncated to a byte, so neighbouring bytes differ and a shifted read
        // or write would fail the comparison.
        byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
        uint address = 0x1100;

        // As the memory dialog: a titled job whose steps go to the action group it is handed.
        var read = await s.Handler.Execute("Memory".ToFixedString(), async (device, token, group) =>
        {
            var p = device.ApplProto!;
            // The write reports its progress on this action, and its count must reach the full
            // 3000 bytes.
            using var write = group.AddProgressByteHumanAction("Write".ToFixedString(), (uint)data.Length);
            Assert.True((external ? await p.MemoryFlashWriteAsync(address, data, write)
                                  : await p.MemoryDataFlashWriteAsync(address, data, write)).IsOk);
            Assert.Equal((uint)data.Length, ((DeviceTaskAction)write).Count);
            using var readAction = group.AddProgressByteHumanAction("Read".ToFixedString(), (uint)data.Length);
            return external ? await p.MemoryFlashReadAsync(address, (uint)data.Length, readAction)
                            : await p.MemoryDataFlashReadAsync(address, (uint)data.Length, readAction);
        });
        Assert.Equal(data, read.Value.ToArray());

        // Erases 16 bytes, then reads 32 bytes back. The first 16 must be 0xFF and the next 16
        // unchanged, so the erase covered exactly the length given.
        Assert.True((await s.Appl(p => external ? p.MemoryFlashEraseAsync(address, 16) : p.MemoryDataFlashEraseAsync(address, 16))).IsOk);
        var erased = await s.Appl(p => external ? p.MemoryFlashReadAsync(address, 32, null) : p.MemoryDataFlashReadAsync(address, 32, null));
        Assert.Equal(Enumerable.Repeat((byte)0xFF, 16).Concat(data[16..32]), erased.Value.ToArray());
    }

    [Fact]
    public async Task SensorStream_ConfigAndSamples()
    {
        await using var s = await OpenAsync();
        var config = await s.Appl(p => p.SensorStreamGetConfigAsync());
        var sensors = RecordStreamHelpers.ParseStreamData(config.Value).Value;
        Assert.Equal(new ushort[] { 0x0000, 0x0001, 0x0003 }, sensors.Select(d => d.ID));
        // Each sample holds every listed sensor's data plus one extra byte per sensor.
        int sampleSize = sensors.Sum(d => 1 + d.DataSize);

        // The job cancels its own token after the third frame. More frames can arrive before the
        // loop ends, so at least three are expected.
        var frames = await s.Handler.Execute(async (device, token) =>
        {
            using var cts = new CancellationTokenSource();
            var sizes = new List<long>();
            await foreach (var frame in device.ApplProto!.SensorStreamDataAsync(cts.Token))
            {
                sizes.Add(frame.Value.Length);
                if (sizes.Count == 3)
                {
                    cts.Cancel();
                }
            }
            return sizes;
        });
        Assert.True(frames.Count >= 3);
        // Only the first three frames are checked; each must hold a whole number of samples.
        Assert.All(frames.Take(3), size => Assert.Equal(0, size % sampleSize));
        // The link is usable again after the stream.
        Assert.True((await s.Appl(p => p.DeviceUBattRawGetAsync())).IsOk);
    }

    [Fact]
    public async Task AccControl_CountsInterruptsWhileEnabled()
    {
        await using var s = await OpenAsync();
        Assert.True((await s.Appl(p => p.SensorAccCtrl_Enable(true))).IsOk);
        Assert.True((await s.Appl(p => p.SensorAccCtrl_ResetCount())).IsOk);
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(13, (await s.Appl(p => p.SensorReadDataAsync())).Value.Length);
        }
        Assert.Equal(8u, (await s.Appl(p => p.SensorAccCtrl_GetCountIrq1())).Value);
        Assert.Equal(1u, (await s.Appl(p => p.SensorAccCtrl_GetCountIrq2())).Value);

        // Reset disables the acceleration control and zeroes the counters.
        Assert.True((await s.Appl(p => p.SensorAccCtrl_Reset())).IsOk);
        Assert.False(s.App.AccEnabled);
        Assert.Equal(0u, (await s.Appl(p => p.SensorAccCtrl_GetCountIrq1())).Value);
    }

    [Fact]
    public async Task FreeStatistics_KeepsOnlyTheSectorBeingWritten()
    {
        await using var s = await OpenAsync();
        // Two sectors' worth of chunks are written, and the info then reports three used sectors.
        for (int i = 0; i < 2 * CfsLog.ChunksPerSector; i++)
        {
            s.App.Statistics.Add(s.App.StatEntry(0x01, 5));
        }
        var before = CFSHelpers.ParseCFSMemoryInfo((await s.Appl(p => p.StatisticsGetInfoRawAsync(LogMemory.Statistic))).Value);
        Assert.Equal(3u, before.UsedSectors);

        // A cautious free leaves only the sector being written: one used sector out of four.
        Assert.True((await s.Appl(p => p.StatisticsFreeSectorsAsync(
            ApplicationProtocol.StatisticFreeTarget.STATISTICS, ApplicationProtocol.StatisticFreeMode.CAUTIOUS))).IsOk);
        var after = CFSHelpers.ParseCFSMemoryInfo((await s.Appl(p => p.StatisticsGetInfoRawAsync(LogMemory.Statistic))).Value);
        Assert.Equal(1u, after.UsedSectors);
        Assert.Equal(4u, after.NumSectors);
        // The log read afterwards holds only the entries of the sector being written.
        var logs = (await s.Appl(p => p.StatisticsGetDataAsync(null))).Value.ParseStatisticLogs().Value;
        // Only one record of ID 0x01 is left in that sector.
        Assert.Equal(1u, logs.Single(l => l.ID == 0x01).RecordCount);
    }

    [Fact]
    public async Task BootMode_HasNoApplProto()
    {
        // Opening in boot mode succeeds but gives no application protocol.
        await using var s = await OpenAsync(MobileSensMode.Boot);
        Assert.False(s.Device.IsService);
        Assert.Null(s.Device.ApplProto);
    }

    [Fact]
    public async Task DeviceAtStart_RecordsReadAndDecoded_LogsOneRecordEachAfterTimeSet()
    {
        // Uses the device attached at process start, which is filled as in use. Own is false here,
        // so the device stays on the bus after dispose. Its memory holds records 1 and 2.
        await using var s = await OpenAsync(atStart: UsbBus.Find(UsbBus.DefaultSerialNumber));
        var raw = await s.Appl(p => p.GetRecordsDataAsync(null));
        var (records, bytes) = RecordStreamHelpers.ParseRecordDataAndRaw(raw.Value).Value;
        Assert.Equal(raw.Value.ToArray(), bytes);
        Assert.Equal(new ushort[] { 1, 2 }, records.Records.Select(r => r.Header.RecordNumber));

        // As the record plot: sensors from the memory's descriptors, each signal's static config by ID, then the samples.
        ISensor[] sensors = SensorFactory.CreateSensors(records.Sensors);
        // The sensors are created from the memory's descriptors in order: acceleration, trigger,
        // ramp. The trigger sensor is given the acceleration sensor before any value is read.
        var acc = Assert.IsType<AccLowSensor>(sensors[0]);
        var trg = Assert.IsType<TrgSensor>(sensors[1]);
        Assert.IsType<RampSensor>(sensors[2]);
        trg.Acc = acc;
        var record = records.Records[1];
        foreach (var signal in record.Signals)
        {
            sensors.Single(sensor => sensor.ID == signal.ID).ProcessStaticConfig(signal.Config);
        }
        // One count step in m/s²: twice the configured range in g, times g, over 4096 counts. With
        // a range of 8 this gives 2 * 8 * 9.80665 / 4096 ≈ 0.0383.
        double lsb = 2 * ConfigExtensions.ToDouble(acc.Config!.Range) * 9.80665 / 4096;
        var entries = record.Entries;
        // The first entry of record 2 must read y = 0 and z = 512 counts, compared after rounding
        // to nine places.
        var (x, y, z) = acc.GetValue(entries[0][0]);
        Assert.Equal((0.0, 512 * lsb), (Math.Round(y, 9), Math.Round(z, 9)));
        // The first trigger value equals the absolute x acceleration of the same entry.
        Assert.Equal(Math.Abs(x), trg.GetValue(entries[0][1]).Trg, 6);
        // The header's MaxTriggerValue, in counts, times one step must equal the largest absolute
        // x value over all entries.
        Assert.Equal(entries.Max(e => Math.Abs(acc.GetValue(e[0]).Item1)), record.Header.MaxTriggerValue * lsb, 6);

        // Export device: the .ms_pri file converts every record signal and reads back.
        string path = Path.Combine(Path.GetTempPath(), $"{s.Emu.SerialNumber}_{Guid.NewGuid():N}.ms_pri");
        // The .ms_pri file is written through the task handler into the temp folder. Its record
        // feature must hold the same raw bytes that were read from the memory above.
        var pri = new PriInfo(DateTime.UtcNow, DateTime.UtcNow, "Tester", "in use");
        Assert.True((await s.Handler.Execute((d, t) => DeviceExportHelpers.CreatePriFile(d, path, pri, null!))).IsOk);
        Assert.Equal(bytes, DeviceExportHelpers.ParsePriFile(path).Value.Data.Get<RecordFeature>().RawData);

        // The clock is set first, as the test name states. The logs must then list DeviceState,
        // RecordSaved and Deleted with one record each, and the LTL log must hold 144 entries in
        // total.
        Assert.True((await s.Appl(p => p.DeviceDateTimeSetAsync(DateTime.UtcNow))).IsOk);
        var logs = (await s.Appl(p => p.StatisticsGetDataAsync(null))).Value.ParseStatisticLogs().Value;
        Assert.Equal(new[] { "DeviceState", "RecordSaved", "Deleted" }, logs.Select(l => l.Name.Value));
        Assert.All(logs, log => Assert.Equal(1u, log.RecordCount));
        Assert.Equal(3, logs[1].Records[0].Entries.Length);
        var ltl = (await s.Appl(p => p.LTLGetDataAsync(null))).Value.ParseLTLLogs().Value.Single();
        Assert.Equal(144, ltl.Records.Sum(r => r.Entries.Length));
    }

    [Fact]
    public async Task DeviceInUpdaterMode_ServiceAsksGiveNoDevice_SoTheHandlersOpenTheUpdater()
    {
        var emu = UsbBus.Attach($"MS2{Interlocked.Increment(ref next):D5}");
        using var collector = new MobileSensDeviceCollector(new FTDIHandleCollector());
        collector.Start();
        var device = collector.Devices.Single(d => d.SerialNumber == emu.SerialNumber);
        // The mode is switched to the updater after the collector has found the device, so the
        // opens below meet a device in updater mode.
        emu.State.ModeId = DeviceState.UpdaterModeId;

        // MobileSensOpenCloseHandler: open in service mode, on NoDevice in updater mode.
        Assert.Equal(SerialIfError.NoDevice, (await device.OpenAsync(MobileSensMode.Service, null)).Error);
        // A failed service open leaves the device closed.
        Assert.False(device.IsOpen);
        // MobileSensOpenCloseHandlerAuth: open the link, set service mode, on NoDevice the updater mode.
        Assert.True((await device.OpenAsync()).IsOk);
        // With the link open, asking for service mode gives NoDevice, while asking for the updater
        // mode succeeds and provides UpdaterProto.
        Assert.Equal(SerialIfError.NoDevice, (await device.SetStateAsync(MobileSensMode.Service)).Error);
        Assert.True((await device.SetStateAsync(MobileSensMode.Updater)).IsOk);
        Assert.True(device.IsUpdater && device.UpdaterProto is not null);

        await device.CloseAsync();
        UsbBus.Detach(emu);
    }

    [Fact]
    public async Task Abort_EndsQueuedJobsAsCancelled()
    {
        await using var s = await OpenAsync();
        // started tells the test that the first job is running, and release holds that job until
        // Abort has been called.
        var started = new TaskCompletionSource();
        var release = new TaskCompletionSource();
        var running = s.Handler.Execute(async (device, token) => { started.SetResult(); await release.Task; return 1; });
        // This job is queued behind the running one, so Abort reaches it before it starts.
        var queued = s.Handler.Execute((device, token) => Task.FromResult(2));

        await started.Task;
        s.Handler.Abort();
        release.SetResult();
        // The running job ignores its token, so it still finishes with its own result after Abort.
        Assert.Equal(1, await running);
        // WaitAsync bounds the wait to five seconds. A job that never ends then throws
        // TimeoutException, which fails the assertion instead of hanging the test.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => queued.WaitAsync(TimeSpan.FromSeconds(5)));
        // Once the queue is drained, the handler reports that nothing is running.
        Assert.False(s.Handler.IsRunning);
    }
}
