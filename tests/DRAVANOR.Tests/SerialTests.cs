using System.Collections.Concurrent;
using DRAVANOR.Cryptography;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.SerialIf;
using DRAVANOR.SerialIf.FTDI;
using DRAVANOR.SerialIf.FTDI.D2XX.Emulation;
using D2XX = DRAVANOR.SerialIf.FTDI.D2XX.FTDI;

namespace DRAVANOR.Tests;

/// <summary>
/// 005/006 as the program joins them: FTDIHandleCollector -> SerialIfDeviceCollector -> SerialIfDevice ->
/// SerialIfProtocol -> SerialIf_HAL -> D2XX stand-in with the emulated device.
/// </summary>
[Collection("FTD2XX bus")]
public class SerialTests
{
    private static readonly SerialIfMode Service = MobileSensModeHelpers.ServiceMode;

    /// <summary>Collector started on the bus and the device attached at process start, in a fresh state.</summary>
    private static (SerialIfDeviceCollector, SerialIfDevice, EmulatedDevice) Start()
    {
        var emu = UsbBus.Find(UsbBus.DefaultSerialNumber)!;
        emu.State.Restart();
        emu.State.Password = [];
        var collector = new SerialIfDeviceCollector(MobileSensDeviceCollector.Config, new FTDIHandleCollector());
        collector.Start();
        return (collector, collector.Devices.Single(d => d.SerialNumber == emu.SerialNumber), emu);
    }

    [Fact]
    public void Collector_FindsAttachedDevice_ReportsAddedAndRemoved()
    {
        var (collector, _, _) = Start();
        var events = new BlockingCollection<(string[] Added, string[] Removed)>();
        collector.CollectionChanged += (added, removed) =>
            events.Add((added.Select(d => d.SerialNumber).ToArray(), removed.Select(d => d.SerialNumber).ToArray()));

        var later = UsbBus.Attach("MS000077");
        Assert.True(events.TryTake(out var ev, 10000));
        Assert.Equal(["MS000077"], ev.Added);
        Assert.Contains(collector.Devices, d => d.SerialNumber == "MS000077");

        UsbBus.Detach(later);
        Assert.True(events.TryTake(out ev, 10000));
        Assert.Equal(["MS000077"], ev.Removed);

        // Unplugging an open device is seen: the collector closes and disconnects it; a later plug is seen again.
        later = UsbBus.Attach("MS000078");
        Assert.True(events.TryTake(out _, 10000));
        var dev = collector.Devices.Single(d => d.SerialNumber == "MS000078");
        Assert.True(dev.OpenAsync(SerialIfProtocol.BootMode, null!).Result.IsOk);
        UsbBus.Detach(later);
        Assert.True(events.TryTake(out ev, 10000));
        Assert.Contains("MS000078", ev.Removed);
        Assert.False(dev.IsOpen || dev.IsConnected);
        later = UsbBus.Attach("MS000078");
        Assert.True(events.TryTake(out ev, 10000));
        Assert.Contains("MS000078", ev.Added);
        UsbBus.Detach(later);
        Assert.True(events.TryTake(out _, 10000));

        // Stopping the search closes the devices it found, so a new search finds and opens them again.
        dev = collector.Devices.Single(d => d.SerialNumber == UsbBus.DefaultSerialNumber);
        Assert.True(dev.OpenAsync(SerialIfProtocol.BootMode, null!).Result.IsOk);
        collector.Stop();
        Assert.False(dev.IsOpen);
        collector.Start();
        dev = collector.Devices.Single(d => d.SerialNumber == UsbBus.DefaultSerialNumber);
        Assert.True(dev.OpenAsync(SerialIfProtocol.BootMode, null!).Result.IsOk);
        collector.Dispose();
    }

    [Fact]
    public async Task Device_OpensBoot_UnlocksService_ResetsAndCloses()
    {
        var (collector, dev, emu) = Start();
        var states = new ConcurrentQueue<DeviceStateEvent>();
        dev.DeviceEvent += (_, e) => states.Enqueue(((SerialIfDeviceStateChangedEv)e).Event);

        Assert.True((await dev.OpenAsync(SerialIfProtocol.BootMode, null!)).IsOk);
        Assert.True(dev.Mode.Equals(SerialIfProtocol.BootMode));
        Assert.True(emu.Dtr);
        // The idle device asserts CTS, which the adapter shows as the set CTS bit of its modem status.
        Assert.Equal(CTSState.Asserted, dev.SerialIf.HAL!.CTSGet().Value);

        // Service mode, no password set: unlocked without one.
        Assert.True((await dev.SetStateAsync(Service, null!)).IsOk);
        Assert.True(dev.Mode.Equals(Service));
        Assert.True(emu.State.ModeId == 0x01 && emu.State.ModeOpen);

        // With a password set a wrong one fails and leaves the link closed.
        Assert.True((await dev.SerialIf.PasswdSetAsync("geheim")).IsOk);
        var wrong = await dev.ResetAsync(Service, new PasswordAuth("falsch"), true);
        Assert.Equal(SerialIfError.AuthFailed, wrong.Error);
        Assert.False(dev.IsOpen);
        Assert.True(dev.Mode.IsNothing);

        // Challenge response: challenge XOR the device key.
        Assert.True((await dev.OpenAsync()).IsOk);
        Assert.True((await dev.SetStateAsync(Service)).IsOk);
        Assert.False(emu.State.ModeOpen);
        var challenge = (await dev.GetChallengeAsync()).Value;
        var response = challenge.Select((b, i) => (byte)(b ^ emu.State.Key[i])).ToArray();
        Assert.True((await dev.OpenStateAsync(new XoRChallengeAuthenticator(response))).IsOk);
        Assert.True(emu.State.ModeOpen);

        // The set password unlocks; a plain reset reopens into the mode with it.
        Assert.True((await dev.ResetAsync(Service, new PasswordAuth("geheim"), true)).IsOk);
        Assert.True(emu.State.ModeOpen);
        emu.State.ModeOpen = false;
        Assert.True((await dev.ResetAsync()).IsOk);
        Assert.True(dev.Mode.Equals(Service));
        Assert.True(emu.State.ModeId == 0x01 && emu.State.ModeOpen);

        // The plain close forgets the mode too, so a reset into it is not taken as done.
        Assert.True(dev.Close().IsOk);
        Assert.True((await dev.ResetAsync(Service, false)).IsError);
        Assert.True((await dev.OpenAsync(Service, new PasswordAuth("geheim"))).IsOk);

        states.Clear();
        await dev.DisposeAsync();
        Assert.Equal([DeviceStateEvent.ModeChanged, DeviceStateEvent.Closed, DeviceStateEvent.Disconnected], states);
        Assert.False(emu.Dtr);
        collector.Dispose();
    }

    [Fact]
    public async Task Request_RecoversFromBadCrcAndRequestIdMismatch()
    {
        var (collector, dev, emu) = Start();
        Assert.True((await dev.OpenAsync(SerialIfProtocol.BootMode, null!)).IsOk);

        emu.State.CorruptCrcCount = 1;
        Assert.Equal(SerialIfProtocol.ProtoVersion, (await dev.SerialIf.GetModeVersionAsync()).Value);

        emu.State.RequestId += 5;
        Assert.Equal(SerialIfProtocol.ProtoVersion, (await dev.SerialIf.GetModeVersionAsync()).Value);
        Assert.Equal(SerialIfProtocol.ProtoVersion, (await dev.SerialIf.GetModeVersionAsync()).Value);

        // An answer whose header arrives split across two reads.
        emu.State.SplitNextFrameAt = 5;
        Assert.Equal(SerialIfProtocol.ProtoVersion, (await dev.SerialIf.GetModeVersionAsync()).Value);

        // The blocking path with a bare command.
        Assert.True(dev.SerialIf.RequestResult(new Command(0x00, 0x00)).IsOk);

        Assert.True((await dev.CloseAsync()).IsOk);
        collector.Dispose();
    }

    [Fact]
    public async Task Stream_ReturnsAllPayloads_OrTheErrorThatEndsIt()
    {
        var (collector, dev, emu) = Start();
        byte[][] frames = [Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray(), [1, 2, 3], [4, 5, 6, 7, 8]];
        emu.RegisterGroup(0x70, req => req.Sub switch
        {
            0 => DeviceReply.Stream(frames),
            1 => DeviceReply.Stream(frames, DeviceErrors.Failed),
            _ => DeviceReply.Error(0x0B),
        });
        Assert.True((await dev.OpenAsync(Service, null!)).IsOk);

        var all = await dev.SerialIf.StreamGetAsync(new Message(0x70, 0));
        Assert.Equal(frames.SelectMany(f => f).ToArray(), all.Value.ToArray());

        var failed = await dev.SerialIf.StreamGetAsync(new Message(0x70, 1));
        Assert.Equal(SerialIfError.Failed, failed.Error);

        // A slow reader still gets every frame that came before the error that ended the stream.
        var items = new List<Result<Message, SerialIfError>>();
        await foreach (var item in dev.SerialIf.StreamAsync(new Message(0x70, 1), CancellationToken.None))
        {
            items.Add(item);
            await Task.Delay(100);
        }
        Assert.Equal(frames.Length, items.Count(item => item.IsOk));
        Assert.Equal(SerialIfError.Failed, items.Last().Error);

        // A reader that stops early leaves the link in step (checked below).
        await foreach (var item in dev.SerialIf.StreamAsync(new Message(0x70, 0), CancellationToken.None))
            break;

        // An error code the host has no text for still comes back as the error.
        Assert.Equal((SerialIfError)0x0B, (await dev.SerialIf.RequestAsync(new Message(0x70, 2))).Error);

        // The link is in step again after both streams.
        Assert.Equal(Service.Version, (await dev.SerialIf.GetModeVersionAsync()).Value);
        Assert.True((await dev.CloseAsync()).IsOk);
        emu.UnregisterGroup(0x70);
        collector.Dispose();
    }

    [Fact]
    public async Task WireTrace_LogsTheFramesOfARequestAndItsAnswer()
    {
        var (collector, dev, _) = Start();
        Assert.True((await dev.OpenAsync(SerialIfProtocol.BootMode, null!)).IsOk);
        using var trace = new StringWriter();
        using var listener = new System.Diagnostics.TextWriterTraceListener(trace);
        System.Diagnostics.Trace.Listeners.Add(listener);
        dev.SerialIf.LogEnable();
        Assert.True((await dev.SerialIf.GetModeVersionAsync()).IsOk);
        dev.SerialIf.LogDisable();
        Assert.True((await dev.SerialIf.GetModeVersionAsync()).IsOk);
        System.Diagnostics.Trace.Listeners.Remove(listener);
        listener.Flush();

        string[] frames = trace.ToString().Split('\n').Where(l => l.Contains("] Send ") || l.Contains("] Received ")).ToArray();
        Assert.Equal(2, frames.Length);
        Assert.Contains("] Send 0x00:0x00,0x0000(pl:0x0000)", frames[0]);
        Assert.Contains($"] Received 0x00:0x00,0x0000(pl:0x{VersionExt.Size:X4})", frames[1]);
        Assert.True((await dev.CloseAsync()).IsOk);
        collector.Dispose();
    }

    [Fact]
    public async Task Adapter_DiagnosticsAndEepromStrings()
    {
        var emu = UsbBus.Attach("MS000079");
        emu.ChipType = D2XX.FT_DEVICE.FT_DEVICE_232R;
        var collector = new SerialIfDeviceCollector(MobileSensDeviceCollector.Config, new FTDIHandleCollector());
        collector.Start();
        var dev = collector.Devices.Single(d => d.SerialNumber == "MS000079");
        Assert.True((await dev.OpenAsync(SerialIfProtocol.BootMode, null!)).IsOk);
        var hal = (SerialIf_HAL)dev.SerialIf.HAL;

        Assert.Matches(@"^DriverVersion:\d+, LibraryVersion:\d+$", hal.FTDI.GetDriverInfo());
        Assert.True(hal.FTDI.TryGetNodeDescription(hal.Handle!, out var node));
        Assert.Equal($"MobileSens(MS000079){Environment.NewLine}ID/LocID(Type): 0x04036015/0x{emu.LocId:X8}(FT_DEVICE_232R){Environment.NewLine}",
            node.Stringify());

        Assert.True(hal.FTDI.WriteEEPROM("MS000080", "Crane 4", "ACME"));
        var eeprom = new D2XX.FT232R_EEPROM_STRUCTURE();
        Assert.Equal(D2XX.FT_STATUS.FT_OK, hal.FTDI.ReadFT232REEPROM(eeprom));
        Assert.Equal($"Vendor/ProductID : 0x0403/0x6015{Environment.NewLine}Manufacturer(ID) : ACME(MS){Environment.NewLine}" +
            $"Description(SerialNumber) : Crane 4(MS000080){Environment.NewLine}", eeprom.Stringify());

        // Only FT232R adapters are written.
        emu.ChipType = D2XX.FT_DEVICE.FT_DEVICE_X_SERIES;
        Assert.Throws<NotSupportedException>(() => hal.FTDI.WriteEEPROM("MS000081", "", ""));
        Assert.True((await dev.CloseAsync()).IsOk);
        collector.Dispose();
        UsbBus.Detach(emu);
    }
}
