/*
 * Builds the main window's state: the device selector, four tab view models and one command per
 * menu item. Most commands are made by Open, so they are enabled only while Selector.IsOpen and
 * are requeried through the selector. Data read from the device reaches the tabs through Show,
 * which moves the load onto the UI thread. Parse and device errors end up as error messages
 * through Fail. Records, Statistics and Ltl are shared by the menu commands and the tabs that show
 * their results.
 */
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using DRAVANOR;
using DRAVANOR.Device.Sectors;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;
using DRAVANOR.SerialIf;
using MobileSensIf.gui;

namespace MobileSensControl;

/// <summary>
/// What the main window shows: the device bar, the four tabs and one command per menu item. The
/// commands only call the dialogs, helpers and command classes of the device views.
/// </summary>
public class MainViewModel : ViewModelBase, IDisposable
{
    public MobileSensSelectorViewModel Selector { get; }

    public ConfigureLiveGraphTabViewModel Live { get; }
    public RecordsHistoryViewModel Records { get; } = new();
    public LogHandleViewModel Statistics { get; } = new();
    public LTLLogControlViewModel Ltl { get; } = new();

    // File
    public RelayCommand CmdExportDevice { get; }
    public RelayCommand CmdOpenExport { get; }
    public RelayCommand CmdOpenRawRecords { get; }
    // Device
    public RelayCommand CmdDeviceData { get; }
    public RelayCommand CmdDeviceDataFactory { get; }
    public RelayCommand CmdConfig { get; }
    public DeviceTaskActionCommand CmdLoadConfigFile { get; }
    public DeviceTaskActionCommand CmdLoadConfigFileSynozo { get; }
    public DeviceTaskActionCommand CmdLoadConfigCfgPri { get; }
    public RelayCommand CmdFirmwareInfo { get; }
    public RelayCommand CmdFirmwareUpdate { get; }
    public RelayCommand CmdDeviceErrors { get; }
    public RelayCommand CmdLEDs { get; }
    // Records, statistics, long-term log
    public RelayCommand CmdReadRecords { get; }
    public DeviceTaskApplCommand CmdReadStatistics { get; }
    public DeviceTaskApplCommand CmdReadLtl { get; }
    public DeviceTaskApplCommand CmdLtlGrafana { get; }
    public RelayCommand CmdFreeStatMem { get; }
    // Service
    public RelayCommand CmdMemoryAccess { get; }
    public RelayCommand CmdAccTest { get; }
    // Setup
    public RelayCommand CmdSetupCreate { get; }
    public RelayCommand CmdSetupEdit { get; }
    public RelayCommand CmdSetupRun { get; }
    // Options
    public RelayCommand CmdToggleRecordErase { get; }
    public bool AskBeforeErasingRecords => RecordDeleteHelpers.GetRecordEraseFlagState();

    /// <summary>
    /// The window that is active when a dialog opens, which need not be the main window.
    /// </summary>
    private static Window Owner => WindowHandler.Instance.ActiveWindow;

    /// <summary>
    /// Plain options for the setup files the setup wizards write.
    /// </summary>
    private static SectorCollectionOptions SetupOptions => new(new SectorOptions(), new SectorOptions(), new SectorOptions(), false);

    public MainViewModel(MobileSensSelectorViewModel selector, SemaphoreSlim streamSem)
    {
        Selector = selector;
        // Only the live tab receives the stream semaphore here.
        Live = new ConfigureLiveGraphTabViewModel(selector, streamSem);
        // Open and mode changes of the device come as property changes: let the menu requery.
        Selector.PropertyChanged += (_, _) => DispatcherHelper.CheckBeginInvokeOnUI(CommandManager.InvalidateRequerySuggested);

        CmdExportDevice = Open(() => DeviceExporterDialogViewModel.ShowDialog(Selector, null));
        CmdOpenExport = new RelayCommand(OpenExport);
        CmdOpenRawRecords = new RelayCommand(OpenRawRecords);

        // The null-forgiving TaskHandler rests on Open: the command can run only while
        // Selector.IsOpen.
        CmdDeviceData = Open(() => DeviceDialogViewModel.ShowDialog(Selector.TaskHandler!, Owner));
        CmdDeviceDataFactory = Open(() => DeviceDialogViewModel.ShowDialog(Selector.TaskHandler!, Owner, true));
        CmdConfig = Open(() => ConfigDialogViewModel.ShowDialog(Selector.TaskHandler!, Owner));
        // The three configuration loads share one title and differ only in the device method they
        // call. The cancellation token is not passed on.
        CmdLoadConfigFile = new DeviceTaskActionCommand(Selector, "Load Configuration".ToFixedString(),
            (device, token, group) => device.LoadConfigFileAsync(group), () => Selector.IsOpen);
        CmdLoadConfigFileSynozo = new DeviceTaskActionCommand(Selector, "Load Configuration".ToFixedString(),
            (device, token, group) => device.LoadConfigFileAsyncSynozoEdition(group), () => Selector.IsOpen);
        CmdLoadConfigCfgPri = new DeviceTaskActionCommand(Selector, "Load Configuration".ToFixedString(),
            (device, token, group) => device.LoadConfigAsync(group), () => Selector.IsOpen);
        CmdFirmwareInfo = Open(() => FirmwareInfoDialogViewModel.ShowDialog(Selector.DeviceVM!, Owner));
        CmdFirmwareUpdate = Open(() => FirmwareUpdateDialogViewModel.ShowDialog(Selector));
        CmdDeviceErrors = Open(() => DeviceErrorDialogViewModel.ShowDialog(Selector));
        CmdLEDs = Open(() => LEDCtrlDialogViewModel.ShowDialog(Selector));

        // GetRecord hands its result to Show, which parses the stream into the record and its raw
        // bytes on the UI thread. A parse failure goes to Fail, and a device error is shown
        // through its message.
        CmdReadRecords = Open(() => Selector.TaskHandler!.GetRecord(res => Show(res, stream =>
            RecordStreamHelpers.ParseRecordDataAndRaw(stream).Match(rec => Records.LoadRecords(rec.record, rec.raw), Fail))));
        // Each successful read replaces Statistics.LogListVM with new view models rather than
        // adding to the old list.
        CmdReadStatistics = new DeviceTaskApplCommand(Selector, async (proto, token) => Show(await proto.StatisticsGetDataAsync(), stream =>
            stream.ParseStatisticLogs().Match(logs => Statistics.LogListVM = new LogListViewModel(logs.CreateViewModels()), Fail)), () => Selector.IsOpen);
        CmdReadLtl = new DeviceTaskApplCommand(Selector, async (proto, token) =>
        {
            Result<MemoryStream, SerialIfError> res = await proto.LTLGetDataAsync();
            // The raw dump is written only for a successful read and is awaited before Show loads
            // the statistics. On error, Show only reports it.
            if (res.IsOk)
            {
                await Ltl.CreateRawDumpAsync(res.Value);
            }
            Show(res, Ltl.LoadStatistics);
        }, () => Selector.IsOpen);
        // SelectedLog is dereferenced without a check; the can-execute condition requires a
        // selected log.
        CmdLtlGrafana = new DeviceTaskApplCommand(Selector, (proto, token) => LTLGrafanaExport.Export(proto, Ltl.LogListVM.SelectedLog.Model),
            () => Selector.IsOpen && Ltl.LogListVM?.SelectedLog is not null);
        CmdFreeStatMem = Open(() => StatFreeMemDialogViewModel.ShowDialog(Selector.DeviceVM!, true, true, false));

        CmdMemoryAccess = Open(() => MemoryAccessDialogViewModel.ShowDialog(Selector));
        CmdAccTest = Open(() => AccTestDialogViewModel.ShowDialog(Selector));

        CmdSetupCreate = Open(() => SetupCreateDialogViewModel.ShowDialog(Selector.TaskHandler!, SetupOptions));
        // Unlike the other setup commands, editing only touches a file, so this command is not
        // gated on an open device.
        CmdSetupEdit = new RelayCommand(() =>
        {
            Maybe<string> path = FileHelperGUI.GetSetupFilePath();
            // A cancelled file choice leaves path not OK, and nothing happens.
            if (path.IsOk)
            {
                SetupEditDialogViewModel.ShowDialog(path.Value, SetupOptions);
            }
        });
        CmdSetupRun = Open(() =>
        {
            Maybe<string> path = FileHelperGUI.GetSetupFilePath();
            if (path.IsOk)
            {
                SetupExecuteViewModel.ShowDialog(Selector.TaskHandler!, path.Value);
            }
        });

        // AskBeforeErasingRecords reads the global flag on each get, so raising the change lets
        // the menu show the toggled state.
        CmdToggleRecordErase = new RelayCommand(() =>
        {
            RecordDeleteHelpers.ToggleRecordEraseFlagState();
            OnPropertyChanged(nameof(AskBeforeErasingRecords));
        });
    }

    /// <summary>
    /// A command for a job on the open device.
    /// </summary>
    private RelayCommand Open(Action execute) => new(execute, () => Selector.IsOpen, Selector);

    private void OpenExport()
    {
        string? path = FileRequests.OpenFile(filter: "PriFile (*.ms_pri)|*.ms_pri", title: "Open Export File".ToFixedString());
        // A null path means the file dialog was cancelled.
        if (path is null)
        {
            return;
        }
        // A file that fails to parse is reported through Fail. Otherwise the viewer gets its data
        // and its path.
        DeviceExportHelpers.ParsePriFile(path).Match(file => DeviceExportViewerDialogViewModel.ShowDialog(file.Data, path, Owner), Fail);
    }

    private void OpenRawRecords()
    {
        Maybe<string> path = FileHelperGUI.GetRawBinaryFile();
        if (path.IsOk)
        {
            // Raw record files are parsed the same way as a record stream read from the device.
            RecordStreamHelpers.ParseRecordDataAndRaw(path.Value).Match(rec => Records.LoadRecords(rec.record, rec.raw), Fail);
        }
    }

    /// <summary>
    /// Hands a stream read from the device to <paramref name="load"/> on the UI thread, or shows
    /// the device error.
    /// </summary>
    private static void Show(Result<MemoryStream, SerialIfError> res, Action<MemoryStream> load)
        => DispatcherHelper.CheckInvokeOnUI(() => res.Match(load, error => Fail(error.GetErrorMessage())));

    /// <summary>
    /// Every failure in this class ends up here as an Error message of the message service.
    /// </summary>
    private static void Fail(IString error) => MessageService.Send(MessageType.Error, error);

    /// <summary>
    /// Only Live is disposed here. The selector is disposed separately by App on exit.
    /// </summary>
    public void Dispose() => Live.Dispose();
}
