using Microsoft.Win32;
using OxyPlot;
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.Logging;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;
using DRAVANOR.SerialIf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using OxyPlot.Axes;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Graph Tab.
    /// </summary>
    public class LiveGraphTabViewModel
        : StreamCtrlTabViewModel
        , ILivePlotController
    {
        /// <summary>
        /// The default tick intervall.
        /// </summary>
        private const uint DefaultTickIntervallMS = 20;

        /// <summary>
        /// Timer that ticks every <see cref="TicksIntervallMS"/> when the
        /// control is started and triggers an live view update.
        /// </summary>
        private readonly DispatcherTimer Timer;

        /// <summary>
        /// The file filter for the streams.
        /// </summary>
        private const string StreamFileFilter = "Mobile Sense Stream Plot (*.MobSensePlot)|*.MobSensePlot|All Files(*.*)|*.*";

        /// <summary>
        /// Saves the stream to file.
        /// </summary>
        public RelayCommand CmdSaveStream { get; }

        /// <summary>
        /// Loads the stream from a file.
        /// </summary>
        public RelayCommand CmdLoadStream { get; }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public DeviceTaskCommand CmdStart { get; }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public RelayCommand CmdStop { get; }

        /// <summary>
        /// Explicit interface members expose the concrete commands through the ICommand-typed
        /// interface.
        /// </summary>
        ICommand ILivePlotController.CmdStart => CmdStart;

        ICommand ILivePlotController.CmdStop => CmdStop;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public PlotController PlotController { get; }

        /// <summary>
        /// Gets the plot.
        /// </summary>
        public PlotModel PlotModel { get; }

        /// <inheritdoc />
        public override TimePlotViewModel PlotVM => LPlotVM;

        private LivePlotViewModel lplotVM;

        /// <summary>
        /// Live Plot View Model.
        /// </summary>
        public LivePlotViewModel LPlotVM
        {
            get => lplotVM;
            private set
            {
                // PlotVM returns LPlotVM, so both property names are raised when it changes.
                SetProperty(ref lplotVM, value);
                OnPropertyChanged(nameof(PlotVM));
            }
        }

        private PlotControlViewModel plotControlVM;

        public PlotControlViewModel PlotControlVM
        {
            get => plotControlVM;
            private set => SetProperty(ref plotControlVM, value);
        }

        private PlotCursorControlViewModel plotCursorControlVM;

        /// <summary>
        /// The PlotCursorControl ViewModel. Can be used to bind a
        /// <see cref="DRAVANOR.Plot.GUI.PlotCursorControlView"/>.
        /// </summary>
        public PlotCursorControlViewModel PlotCursorControlVM
        {
            get => plotCursorControlVM;
            set => SetProperty(ref plotCursorControlVM, value);
        }

        /// <summary>
        /// Current stream handler.
        /// Is `null` if no Stream Handler is in use.
        /// </summary>
        protected StreamPlotHandler? CurStreamHandler;

        /// <summary>
        /// True if a <see cref="CurStreamHandler"/> is set.
        /// </summary>
        [MemberNotNullWhen(true, nameof(CurStreamHandler))]
        protected bool HasHandler => CurStreamHandler != null;

        /// <summary>
        /// The time provider.
        /// 
        /// Is always <see cref="CurStreamHandler"/>.
        /// </summary>
        protected override ITimeRangeProvider? TimeRangeProvider => CurStreamHandler;

        public LiveGraphTabViewModel(IMobileSensViewModelProvider deviceVMProvider, SemaphoreSlim streamSem)
            : base(deviceVMProvider, streamSem)
        {
            PlotController = new PlotController();
            PlotModel = new PlotModel
            {
                EdgeRenderingMode = EdgeRenderingMode.PreferSpeed,
            };
            PlotModel.PlotAreaBorderThickness = new OxyThickness
                ( PlotModel.PlotAreaBorderThickness.Left
                , 0
                , 0
                , PlotModel.PlotAreaBorderThickness.Bottom
                );

            // This tab is passed as the time range provider, so the plot axes follow
            // CurStreamHandler, or the default range while no handler exists.
            lplotVM = new LivePlotViewModel(PlotModel, PlotController, this)
            {
                SeriesEventHandler = this
            };

            plotControlVM = new PlotControlViewModel(PlotVM)
            {
                SeriesEventHandler = this
            };
            // The default zoom bindings are removed so the control zoom select manipulator
            // replaces them.
            ContollerBaseExtensions.UnbindDefaultZoom(PlotVM.Controller);
            ManipulatorHelper.AddControlZoomSelect(plotControlVM);

            plotCursorControlVM = new PlotCursorControlViewModel(PlotVM);

            Timer = new DispatcherTimer();
            // The interval is set before the Tick handler is attached; the timer does not run
            // until a stream starts.
            UpdateTimer(DefaultTickIntervallMS);
            Timer.Tick += Timer_Tick;

            // Saving is allowed only while no live view is active and the current handler holds
            // data.
            CmdSaveStream = new RelayCommand
                ( OnSaveStream
                , () => !LPlotVM.IsActive && (CurStreamHandler?.HasData ?? false)
                , this
                );

            CmdLoadStream = new RelayCommand
                ( OnLoadStream
                , () => !LPlotVM.IsActive
                , this
                );

            CmdStart = new DeviceTaskCommand
                ( this
                , OnStartAsync
                , () => !LPlotVM.IsActive
                );

            CmdStop = new RelayCommand
                ( OnStop
                , () => LPlotVM.IsActive
                , this
                );

            // 1 * 10e-4 equals 0.001 because 10e-4 is 10 × 10^-4, so the smallest minor step is
            // 0.001.
            PlotVM.xAxisTime.MinimumMinorStep = 1 * 10e-4;
            LPlotVM.UpdateTimeAxisSettings();
        }

        /// <inheritdoc/>
        protected async override Task StreamTaskExecAsync(MobileSens device, CancellationToken tok)
        {
            // Any earlier handler is removed first, so a failed config read leaves no handler
            // behind.
            CurStreamReset();
            Result<MemoryStream, SerialIfError> configRes = await device.ApplProto.SensorStreamGetConfigAsync();
            if (configRes.IsError)
                return;

            if (configRes.Value == null)
                return;

            using (MemoryStream configStream = configRes.Value)
            {
                // The handler is created from the config stream before it is disposed at the end
                // of the using block; a config that cannot be set up leaves no handler.
                Result<IString> createRes = CurStreamCreate(configRes.Value);
                if (createRes.IsError)
                {
                    Logger.WriteLine($"SensStream config error {createRes.Error?.Value}");
                    CurStreamReset();
                }
            }

            // Without a handler there is no data to show, so the live view and timer are never
            // started.
            if (CurStreamHandler == null)
                return;

            LPlotVM.Start();
            Timer.Start();
            OnCanExecuteChanged();
            // The loop ends when the data sequence ends, for example after the token is cancelled.
            await foreach (Result<MemoryStream, SerialIfError> dataRes in device.ApplProto.SensorStreamDataAsync(tok))
            {
                if (dataRes.IsError)
                {
                    Logger.WriteLine($"SensStream error {dataRes.GetErrorMessage()}");
                    // Remote timeouts are logged and skipped, while any other error ends the
                    // stream.
                    if (dataRes.Error != SerialIfError.RemoteTimeout)
                        break;
                    continue;
                }

                CurStreamHandler?.ParseData(dataRes.Value);
            }

            // Stops the timer and live view and refreshes command states whenever the loop ends,
            // on cancel or on error.
            Timer.Stop();
            LPlotVM.Stop();
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Ticks intervall in ms.
        /// </summary>
        public uint TicksIntervallMS
        {
            // Reading the value truncates fractional milliseconds.
            get => (uint)Timer.Interval.TotalMilliseconds;
            set => UpdateTimer(value);
        }

        private void Timer_Tick(object? sender, EventArgs e)
        {
            // This lock only excludes code that also locks this instance, not the plot's SyncRoot.
            lock (this)
            {
                LPlotVM.UpdateView();
            }
        }

        private void UpdateTimer(uint tickIntervallMS)
        {
            Timer.Interval = TimeSpan.FromMilliseconds(tickIntervallMS);
            OnPropertyChanged(nameof(TicksIntervallMS));
        }

        /// <summary>
        /// Resets the <see cref="CurStreamHandler"/> if its set.
        /// </summary>
        private void CurStreamReset()
        {
            if (CurStreamHandler != null)
            {
                CurStreamHandler.Remove();
                CurStreamHandler = null;
            }
        }

        /// <summary>
        /// Intended for creating the <see cref="CurStreamHandler"/>.
        /// Is currently invoked if a config stream is received and if a
        /// stream is loaded from file.
        /// </summary>
        /// <param name="configStream">The MemoryStream that contains
        /// the sensor stream configuration.</param>
        /// <returns>Result indicating if the creation was successfull.</returns>
        protected virtual Result<IString> CurStreamCreate(Stream configStream)
        {
            CurStreamHandler = new StreamPlotHandler(LPlotVM);
            return CurStreamHandler.Create(configStream);
        }

        /// <summary>
        /// OnSaveStream Command Implementation.
        /// Is invoked when triggered by a save stream request.
        /// </summary>
        private void OnSaveStream()
        {
            // The default name uses the current local time, for example
            // 2024_3_5__02_07__Stream.MobSensePlot; hh is a 12-hour clock without AM or PM.
            string fileName = $"{DateTime.Now.ToString("yyyy_M_d__hh_mm")}__Stream.MobSensePlot";
            fileName = FileRequests.NewFile(fileName, StreamFileFilter);
            if (fileName != null)
            {
                using (FileStream writeStream = File.Create(fileName))
                {
                    CurStreamHandler?.CopyTo(writeStream);
                }
            }
        }

        /// <summary>
        /// OnLoadStream Command Implementation.
        /// Is invoked when triggered by a load stream request.
        /// </summary>
        private void OnLoadStream()
        {
            string? dir = Path.Combine
                ( Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                , Assembly.GetExecutingAssembly().GetName().Name
                );
            string? fileName = FileRequests.OpenFile(dir, StreamFileFilter);
            if (fileName != null)
            {
                // The current handler is removed only once a file has been chosen and exists, so
                // cancelling the dialog keeps the shown stream.
                if (File.Exists(fileName))
                {
                    CurStreamReset();
                    using (FileStream readStream = File.OpenRead(fileName))
                    {
                        // Create reads the config from the start of the file, and ParseData then
                        // continues reading the data from the same stream position.
                        if (CurStreamCreate(readStream).IsError)
                            return;

                        if (CurStreamHandler == null)
                            return;

                        CurStreamHandler.ParseData(readStream);

                        lock (PlotVM)
                        {
                            PlotVM.InvalidatePlot(true);
                            // The zoom is reset so the whole loaded recording is visible.
                            PlotVM.OnResetZoom();
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <inheritdoc cref="CmdStart"/>
        public Task OnStartAsync(MobileSens device, CancellationToken token)
            => StreamAsync(device, token);

        /// <inheritdoc cref="CmdStop"/>
        public void OnStop()
            => StopStream();
    }
}
