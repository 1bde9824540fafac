/*
 * Shows exported device data from an IControlData in a modal dialog and builds live-plot sensors
 * from a parsed record stream. DeviceExportViewerDialogViewModel.ShowDialog creates a
 * DeviceExportViewModel whose constructor builds the version, config, firmware, factory, user and
 * memory-info view models at once. Record history, statistics logs, long-term logs, counters and
 * the pie chart are filled only later, when OnLoaded calls Load. PriControlHelpers supplies
 * extension methods that pull each feature's raw bytes out of the IControlData and parse them. The
 * time-source classes map plot X values in seconds to millisecond ticks for live plots.
 */
using DRAVANOR.GUI;
using System;
using System.IO;
using System.Windows;

using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using System.Linq;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;
using DRAVANOR.GUI.Device;
using MobileSensIf.gui;



namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A dialog view model for viewing exported <see cref="IControlData"/>.
    /// </summary>
    public class DeviceExportViewerDialogViewModel : DlgViewModel
    {
        public string Path { get; }
        public DeviceExportViewModel DeviceExport { get; }
        /// <summary>
        /// DeviceExportViewModel is built here, so any exception its constructor throws surfaces
        /// before a dialog exists. One example is the IOException from ReadFirmwareInfo.
        /// </summary>
        public DeviceExportViewerDialogViewModel(IControlData exportData, string path)
        {
            Path = path;
            DeviceExport = new DeviceExportViewModel(exportData);
        }

        public void OnLoad()
        {
            DeviceExport.Load();
        }

        /// <summary>
        /// Builds the view model and the dialog in one expression and sets Owner before ShowDialog
        /// is called.
        /// </summary>
        public static void ShowDialog(IControlData exportData, string path, Window owner)
        {
            var dlg = new DeviceExportViewerDialog(new DeviceExportViewerDialogViewModel(exportData, path))
            {
                Owner = owner
            };
            dlg.ShowDialog();
        }


        /// <summary>
        /// Forwards the load hook to OnLoad, so record and log parsing runs when the dialog loads,
        /// not when it is constructed.
        /// </summary>
        protected override void OnLoaded()
        {
            OnLoad();
        }
    }


    /// <summary>
    /// A view model for viewing exported <see cref="IControlData"/>.
    /// </summary>
    public class DeviceExportViewModel : ViewModelBase
    {

        /// <summary>
        /// A <see cref="IControlData"/>  of the device.
        /// </summary>
        public IControlData Data { get; }

        /// <summary>
        /// A records history view model.
        /// </summary>
        public RecordsHistoryViewModel RecordViewModel { get; }

        /// <summary>
        /// A records export view model.
        /// </summary>
        public RecordsExportViewModel RecExportVM { get; }

        /// <summary>
        /// A <see cref="ConfigViewModel"/>.
        /// </summary>
        public ConfigViewModel ConfigVM { get; }

        /// <summary>
        /// A <see cref="FirmwareInfoViewModel"/>.
        /// </summary> 
        public FirmwareInfoViewModel FirmwareInfoVM { get; }

        /// <summary>
        /// A <see cref="DeviceDataFactoryViewModel"/>.
        /// </summary>
        public DeviceDataFactoryViewModel DeviceFactoryVM { get; }

        /// <summary>
        /// A <see cref="DeviceDataUserViewModel"/>.
        /// </summary>
        public DeviceDataUserViewModel DeviceUserVM { get; }


        /// <summary>
        /// Stays null until Load parses the statistics logs. The property setter uses SetProperty
        /// because the value is assigned after construction.
        /// </summary>
        private LogHandleViewModel? statistics;
        public LogHandleViewModel? Statistics { get => statistics; set => SetProperty(ref statistics, value); }

        public LTLLogControlViewModel LTLVM { get; set; }

        private CountersViewModel? countersVM;
        /// <summary>
        /// Null until Load reads the counters without error.
        /// </summary>
        public CountersViewModel? CountersVM { get => countersVM; set => SetProperty(ref countersVM, value); }

        public PieViewModel PieVM { get; }

        public DeviceVersionsViewModel VersionsVM { get; }


        public LogMemoryInfoViewModel StatMemInfo { get; }

        public LogMemoryInfoViewModel CountMemInfo { get; }

        public LogMemoryInfoViewModel AlarmStateMemInfo { get; }

        /// <summary>
        /// Every feature parsed here is read eagerly. DeviceFactoryVM and DeviceUserVM are null
        /// when the export has no factory or user data.
        /// </summary>
        public DeviceExportViewModel(IControlData data)
        {
            Data = data;
            VersionsVM = PriControlHelpers.GetVersionsVM(data);
            // Both filters are switched off before Load fills in the records.
            RecordViewModel = new RecordsHistoryViewModel()
            { FilterTrigger = false, FilterRamp = false };
            RecExportVM = new RecordsExportViewModel(RecordViewModel);
            ConfigVM = ConfigViewModelFactory.CreateConfigViewModel(data.ReadConfig());
            FirmwareInfoVM = new FirmwareInfoViewModel(data.ReadFirmwareInfo());
            DeviceFactoryVM = data.CreateFactoryDataVM();
            DeviceUserVM = data.CreateUserDataVM();

            // Makes explicit that no statistics view exists until Load succeeds.
            Statistics = null;
            LTLVM = new LTLLogControlViewModel();
            StatMemInfo = new LogMemoryInfoViewModel(data.ParseStatMemInfo());
            CountMemInfo = new LogMemoryInfoViewModel(data.ParseCountMemInfo());
            AlarmStateMemInfo = new LogMemoryInfoViewModel(data.ParseAlarmStateMemInfo());


            // The pie gets only its title and Setup here. Its slices are set at the end of Load,
            // from CountersVM.
            var pie = new Pie(DRAVANOR.FixedStringHelpers.ToFixedString("Activity"));
            pie.Setup();
            PieVM = new PieViewModel(pie);

        }



        /// <summary>
        /// Runs in a fixed order: records, then statistics logs, then long-term logs, then
        /// counters, then pie. A statistics parse error sends an error message and returns, which
        /// leaves Statistics, LTLVM, CountersVM and the pie unchanged. A counter read error stops
        /// the run after the long-term logs have loaded.
        /// </summary>
        public void Load()
        {
            (var transionRecords, var triggerBuff) = PriControlHelpers.GetRecordsData(Data);
            RecordViewModel.LoadRecords(transionRecords, triggerBuff);

            // The using block disposes the stats stream once parsing ends, including on the early
            // return.
            using (var statsStream = PriControlHelpers.GetStatsData(Data))
            {

                var logsResult = StatisticFactory.ParseStatisticLogs(statsStream);



                if (logsResult.IsError)
                {
                    MessageService.Current.Send(MessageType.Error, logsResult.Error!);
                    return;
                }


                Statistics = new LogHandleViewModel(new LogListViewModel(DRAVANOR.GUI.LogViewModelFactory.CreateViewModels(logsResult.Value)));

                // Nested inside the statistics block, so a statistics error also skips the
                // long-term logs and counters.
                using (var ltlStream = PriControlHelpers.GetLTLData(Data))
                {
                    LTLVM.LoadStatistics(ltlStream);


                    var readCresult = PriControlHelpers.ReadStatisticCounters(Data);
                    if (readCresult.IsError)
                    {
                        MessageService.Current.Send(MessageType.Error, readCresult.Error!);
                        return;
                    }

                    CountersVM = new CountersViewModel(readCresult.Value!);

                    // Must follow the CountersVM assignment, because the slices are computed from
                    // it.
                    PieVM.SetData(StatisticEventsHelper.SlicePie(CountersVM));
                }
            }
        }
    }


    /// <summary>
    /// Each helper calls Get on the IControlData to fetch one feature, then wraps or parses its raw
    /// data. The null-forgiving operators mean null raw data is not checked here.
    /// </summary>
    internal static class PriControlHelpers
    {

        public static DeviceVersionsViewModel GetVersionsVM(this IControlData data)
        => new DeviceVersionsViewModel(data.Get<DeviceVersionFeature>());

        /// <summary>
        /// Returns the parsed record data together with the raw history bytes that Load passes to
        /// LoadRecords.
        /// </summary>
        public static (RecordData, byte[] HistoryRaw) GetRecordsData(this IControlData data)
           {
               var recordFeature = data.Get<RecordFeature>();
               return (recordFeature.RecordData!, recordFeature.RawData!);
           }

        /// <summary>
        /// Each call wraps the feature's byte array in a new MemoryStream, and the caller disposes
        /// it.
        /// </summary>
        public static MemoryStream GetStatsData(this IControlData data)
        => new MemoryStream(data.Get<LogFeature>().RawData!);

        public static MemoryStream GetLTLData(this IControlData data)
        => new MemoryStream(data.Get<LogFeature>().LTLRaw!);


        public static Configuration ReadConfig(this IControlData data)
        => data.Get<ConfigFeature>().Configuration!;

        /// <summary>
        /// Parses the firmware info as zero-terminated strings. A null parse result becomes an
        /// IOException, which escapes the DeviceExportViewModel constructor.
        /// </summary>
        public static DRAVANOR.Device.FirmwareInfo ReadFirmwareInfo(this IControlData data)
        => DRAVANOR.Device.FirmwareInfoFactory.ReadFirmwareDataZeroTermStrings(data.Get<DeviceInfoFeature>().FirmwareInfoRaw)
            ?? throw new IOException("Invalid Firmware Info");

        /// <summary>
        /// Returns null when the device info carries no factory data.
        /// </summary>
        public static DeviceDataFactoryViewModel? CreateFactoryDataVM(this IControlData data)
        {
            var deviceInfo = data.Get<DeviceInfoFeature>();
            return deviceInfo.FactoryData != null ? new DeviceDataFactoryViewModel(deviceInfo.FactoryData) : null;
        }

        /// <summary>
        /// Returns null when the device info carries no user data.
        /// </summary>
        public static DeviceDataUserViewModel? CreateUserDataVM(this IControlData data)
        {
            var deviceInfo = data.Get<DeviceInfoFeature>();
            return deviceInfo.UserData != null ? new DeviceDataUserViewModel(deviceInfo.UserData) : null;
        }

        /// <summary>
        /// The three memory-info parsers differ only in the LogMemory kind and the raw field they
        /// pass.
        /// </summary>
        public static LogMemoryInfo ParseCountMemInfo(this IControlData data)
        {
            var feature = data.Get<LogFeature>();
            return StatsiticIOHelper.ParseLogMemoryInfo(LogMemory.Counter, feature.CountMemInfoRaw);
        }

        public static LogMemoryInfo ParseAlarmStateMemInfo(this IControlData data)
        {
            var feature = data.Get<LogFeature>();
            return StatsiticIOHelper.ParseLogMemoryInfo(LogMemory.AlarmState, feature.AlarmStateMemInfoRaw);
        }

        public static LogMemoryInfo ParseStatMemInfo(this IControlData data)
        {
            var feature = data.Get<LogFeature>();
            return StatsiticIOHelper.ParseLogMemoryInfo(LogMemory.Statistic, feature.StatMemInfoRaw);
        }

        /// <summary>
        /// Disposing the BinaryReader also closes the MemoryStream under it. Read failures come
        /// back as an error Result rather than an exception.
        /// </summary>
        public static DRAVANOR.Result<StatisticCounters, DRAVANOR.IString> ReadStatisticCounters(this IControlData data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data.Get<LogFeature>().CountersRaw)))
            {
                return StatsiticIOHelper.TryReadStatisticCounters(reader);
            }
        }
    }


    /// <summary>
    /// A view model for device version info <see cref="DeviceVersionFeature"/>.
    /// </summary>
    public class DeviceVersionsViewModel : ViewModelBase
    {
        /// <summary>
        /// A <see cref="DeviceVersionFeature"/>.
        /// </summary>
        public DeviceVersionFeature Feature { get; }

        /// <summary>
        /// A <see cref="DRAVANOR.VersionExt"/>.
        /// </summary>
        public VersionExt ProtoVersion => Feature.ProtoVersion;

        /// <summary>
        /// A <see cref="DRAVANOR.VersionExt"/>.
        /// </summary>
        public VersionExt ServiceVersion => Feature.ServiceVersion;

        /// <summary>
        /// A <see cref="DRAVANOR.VersionExt"/>.
        /// </summary>
        public VersionExt ApplVersion => Feature.ApplVersion;

        /// <summary>
        /// A <see cref="DRAVANOR.Header"/>.
        /// </summary>
        public Header ConfigVersion => Feature.ConfigVersion;


        /// <summary>
        /// A <see cref="DRAVANOR.Header"/>.
        /// </summary>
        public Header RecordVersion => Feature.RecordVersion;

        /// <summary>
        /// A <see cref="DRAVANOR.Header"/>.
        /// </summary>
        public Header LogVersion => Feature.LogVersion;

        public DeviceVersionsViewModel(DeviceVersionFeature feature)
        {
            Feature = feature;
        }
    }


    /// <summary>
    /// Ticks are milliseconds and X is seconds. For example, X = 1.5 gives tick 1500 and tick 2500
    /// gives X = 2.5, so the seconds conversions are identities.
    /// </summary>
    public class DeviceLiveTickToSTimeSource : Plot.GUI.oxy.ITimeSource
    {
        /// <summary>
        /// The uint cast truncates, so X = 0.0019 gives 1.9 and then tick 1.
        /// </summary>
        public uint GetTickValue(double X) => (uint)GetTickDouble(X);

        public double GetXTimeValue(uint Tick) => (((double)Tick) / 1000);

        public double GetTickDouble(double X) => X * 1000;

        public double FromSeconds(double seconds) => seconds;

        public double ToSeconds(double X) => X;
    }

    public class LivePlotTimeSource : Plot.GUI.oxy.AxisTimeSource
    {
        /// <summary>
        /// Captured with DateTime.Now when the time source is constructed.
        /// </summary>
        public readonly DateTime StartTime = System.DateTime.Now;
        public LivePlotTimeSource() : base(new DeviceLiveTickToSTimeSource())
        {
        }
    }




    public static class LiveStreamFactory
    {
        /// <summary>
        /// A descriptor parse error is passed on unchanged. Otherwise every sensor shares one new
        /// LivePlotTimeSource, and the tuple is returned as the successful result.
        /// </summary>
        public static DRAVANOR.Result<(LivePlotTimeSource TimeSource, ILivePlotSensor[] sensors), DRAVANOR.IString> CreatePlot(Stream stream)
        {
            var descrResult = RecordStreamHelpers.ParseStreamData(stream);
            if (descrResult.IsError)
            {
                return Result<(LivePlotTimeSource TimeSource, ILivePlotSensor[] sensors), IString>.FromError(descrResult.Error!);
            }

            var sensorsArray = SensorFactory.CreateSensors(descrResult.Value!);
            var ts = new LivePlotTimeSource();
            var livePlotSensors = sensorsArray.Select(s => CreateLivePlotSensor(s, ts)).ToArray();
            return (ts, livePlotSensors);
        }

        /// <summary>
        /// Chooses the live-plot wrapper by the sensor's runtime type. A sensor type not listed
        /// throws ArgumentException, which CreatePlot does not catch.
        /// </summary>
        public static ILivePlotSensor CreateLivePlotSensor(ISensor sensor, DRAVANOR.Plot.GUI.oxy.ITimeSource timeSource)
        {
            switch (sensor)
            {
                case TickSensor tick:
                    return new TickLivePlotSensor(timeSource, tick);
                case AccSensor acc:
                    return new AccLiveSensor(timeSource, acc);
                case RampSensor ramp:
                    return new RampLiveSensor(timeSource, ramp);
                case TemperatureSensor temp:
                    return new TemperatureLiveSensor(timeSource, temp);
                case UnknownSensor unknown:
                    return new UnknownLiveSensor(timeSource, unknown);
                default:
                    throw new System.ArgumentException("Unknown sensor");
            }
        }
    }
}
