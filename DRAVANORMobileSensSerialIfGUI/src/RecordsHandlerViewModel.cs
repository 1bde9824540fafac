/*
 * Holds the state behind a view of recorded data. LoadRecords passes RecordData to a
 * RecordPlotHandler, wraps its records, descriptors and plot sensors in view models, and selects
 * the first descriptor. That selection finds the record whose header matches and loads it into the
 * plot. Selection changes raise Cleared and Created series events so that listeners and the cursor
 * control follow. The plot, zoom, filter and cursor view models built in the constructor all share
 * one TimePlotViewModel. Time queries go to the handler's time source when one exists, and
 * otherwise to a seconds-based provider read from the plot axis.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using OxyPlot;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// View model class for all stuff behind the history view
    /// </summary>
    public class RecordsHandlerViewModel : ViewModelBase, ITimeRangeProvider, ITimeSource, IPlotSeriesEventHandler
    {
        #region Private Member

        /// <summary>
        /// Holds the loaded records, plot sensors, filters and time source. Several properties
        /// below only forward to it, and derived classes configure it directly.
        /// </summary>
        protected readonly RecordPlotHandler PlotHandler;

        /// <summary>
        /// Record Descriptiors
        /// </summary>
        private RecordDescrViewModel[] _recordDescrs;

        /// <summary>
        /// The actual records
        /// </summary>
        private RecordViewModel[] _records;

        /// <summary>
        /// the selected record descr
        /// </summary>
        private RecordDescrViewModel _selectedRecordDescr;

        /// <summary>
        /// the selected record
        /// </summary>
        private RecordViewModel _selectedRecord;


        /// <summary>
        /// Stays null until the first time query made while the handler has no time source; see
        /// DefaultRangeProvider.
        /// </summary>
        private PlotAxisTimeRangeProvider defaultRangeProvider;

        #endregion

        public PlotController PlotController { get; }
        public PlotModel PlotModel { get; }
        public TimePlotViewModel PlotVM { get; }
        public PlotControlTimeViewModel PlotControlVM { get; }
        public FilterControlViewModel FilterControlVM { get; }
        public PlotCursorControlViewModel PlotCursorControlVM { get; }


        /// <summary>
        /// The value is stored only in the handler, and setting it raises no property-changed event
        /// from this class.
        /// </summary>
        public bool FilterTrigger
        {
            get => PlotHandler.FilterTrigger;
            set => PlotHandler.FilterTrigger = value;
        }

        public bool FilterRamp
        {
            get => PlotHandler.FilterRamp;
            set => PlotHandler.FilterRamp = value;
        }

        /// <summary>
        /// List of all record descriptors
        /// </summary>
        public IEnumerable<RecordDescrViewModel> RecordDescrs
            => _recordDescrs ?? Enumerable.Empty<RecordDescrViewModel>();

        /// <summary>
        /// List of all sensors
        /// </summary>
        public IEnumerable<ISensor> Sensors
            => PlotHandler?.Sensors ?? Enumerable.Empty<ISensor>();

        /// <summary>
        /// List of all PlotSensors
        /// </summary>
        private StaticPlotSensorViewModel[] _PlotSensors = Array.Empty<StaticPlotSensorViewModel>();

        /// <summary>
        /// Starts empty, is rebuilt on each successful load and is reset to empty by RecordsRemove,
        /// so the loops in SettingsUpdated and SetSelectedRecord always have an array to iterate.
        /// </summary>
        public StaticPlotSensorViewModel[] PlotSensors
        {
            get => _PlotSensors;
            set => SetProperty(ref _PlotSensors, value);
        }

        /// <summary>
        /// the raw data for export
        /// </summary>
        public byte[] RawData { get; private set; }

        /// <summary>
        /// Has this ViewModel a data set?
        /// </summary>
        public bool HasData => PlotHandler.IsCreated;

        public AccStaticPlotSensorConfigViewModel AccPlotSensCfg { get; }

        #region SelectedRecord

        /// <summary>
        /// Gets/Sets the selected recordDescr
        /// </summary>
        public RecordDescrViewModel SelectedRecordDescr
        {
            get => _selectedRecordDescr;
            set => SetSelectedRecordDescr(value);
        }

        /// <summary>
        /// Gets the currently selected record
        /// </summary>
        public RecordViewModel SelectedRecord => _selectedRecord;

        #endregion SelectedRecord

        /// <summary>
        /// The plot view model is built first because every control view model and the handler wrap
        /// it. This instance is passed as its time provider and series event handler, so time
        /// queries and series events from the plot controls come back here. AccPlotSensCfg comes
        /// last because it needs the handler's acceleration sensor config.
        /// </summary>
        public RecordsHandlerViewModel()
        {
            PlotController = new PlotController();
            PlotModel = new PlotModel();
            PlotVM = new TimePlotViewModel(PlotModel, PlotController, this)
            {
                SeriesEventHandler = this,
            };
            PlotControlVM = new PlotControlTimeViewModel(PlotVM)
            {
                SeriesEventHandler = this,
            };
            PlotControlVM.AddControlZoomSelect();
            FilterControlVM = new FilterControlViewModel(PlotVM)
            {
                SeriesEventHandler = this,
            };
            PlotCursorControlVM = new PlotCursorControlViewModel(PlotVM);
            PlotHandler = new RecordPlotHandler(PlotVM);
            AccPlotSensCfg = new AccStaticPlotSensorConfigViewModel(PlotHandler, PlotVM, PlotHandler.AccPlotSensorConfig)
            {
                SeriesEventHandler = this
            };
        }

        /// <summary>
        /// Pushes changed settings through the plot, the cursor control and each plot sensor. The
        /// redraw runs under PlotVM.SyncRoot so it does not overlap other work that holds that
        /// lock.
        /// </summary>
        public void SettingsUpdated()
        {
            PlotVM.SettingsUpdated();
            PlotCursorControlVM.SettingsUpdated();
            lock (PlotVM.SyncRoot)
            {
                PlotVM.Invalidate();
            }

            foreach (StaticPlotSensorViewModel psv in PlotSensors)
            {
                psv.PlotSensor.SettingsUpdated();
            }
        }

        /// <summary>
        /// Loads the record into the ViewModel
        /// </summary>
        /// <param name="recordData"></param>
        public void LoadRecords(RecordData recordData, byte[] rawData)
        {
            // Cleared first so that a failed load leaves no raw data from an earlier load
            // available for export.
            RawData = null;

            // Records that cannot be plotted replace the old ones with nothing, so lists, plot
            // and RawData never come from different loads.
            Result<IString> createRes = PlotHandler.Create(recordData);
            if (createRes.IsError)
            {
                RecordsRemove();
                OnPropertyChanged(nameof(HasData));
                RecordDescrsUpdated();
                OnCanExecuteChanged();
                MessageService.Current?.Send(MessageType.Error, createRes.Error!);
                return;
            }

            // Records, descriptors and plot sensors are rebuilt together from the handler.
            // CreateViewModel picks the view model type for each sensor.
            if (PlotHandler?.Records?.Length > 0)
            {
                _records = PlotHandler.Records.Select(rec => new RecordViewModel(rec)).ToArray();
                _recordDescrs = _records.Select(rec => rec.RecordDescrVM).ToArray();
                PlotSensors = PlotHandler.PlotSensors.Select(sens => CreateViewModel(sens)).ToArray();

                OnPropertyChanged("Sensors");
                OnPropertyChanged("RecordDescrs");

                // Goes through the property setter, so the first record is looked up and loaded
                // into the plot before RawData is set.
                SelectedRecordDescr = _recordDescrs[0];
            }

            RawData = rawData;

            OnPropertyChanged(nameof(HasData));
            RecordDescrsUpdated();
            OnCanExecuteChanged();
            // Called after the selected record has been set into the plot.
            PlotVM.SetupYAxis();
        }

        /// <summary>
        /// This methode is needed to load the meta data from file
        /// </summary>
        /// <param name="descrs"></param>
        public void LoadRecordDescrs(RecordDescr[] descrs)
        {
            // A null or empty array leaves the current descriptors and selection untouched.
            if (descrs == null || descrs.Length == 0)
            {
                return;
            }

            // Only the descriptors are replaced and _records is kept. A descriptor selected here
            // shows a record only if a current record's header equals its model; otherwise the
            // plot is cleared.
            _recordDescrs = descrs.Select(descr => new RecordDescrViewModel(descr)).ToArray();
            RecordDescrsUpdated();
            OnPropertyChanged("RecordDescrs");

            SelectedRecordDescr = _recordDescrs[0];
        }

        /// <summary>
        /// This Method is called from derived classes
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetSelectedRecordDescr(RecordDescrViewModel value)
        {
            // Both properties are announced before the lookup, and SelectedRecord is announced
            // again once SetSelectedRecord stores the result. A null value, an empty record list
            // or no header match gives a null record, which clears the plot.
            _selectedRecordDescr = value;

            RecordViewModel rec = null;
            OnPropertyChanged(nameof(SelectedRecord));
            OnPropertyChanged(nameof(SelectedRecordDescr));

            if (value != null && _records != null && _records.Length > 0)
            {
                rec = _records.FirstOrDefault(recVM => recVM.Model.Header == value.Model);
            }

            SetSelectedRecord(rec);
        }

        private void SetSelectedRecord(RecordViewModel value)
        {
            _selectedRecord = value;
            OnPropertyChanged(nameof(SelectedRecord));

            if (value != null)
            {
                // Cleared is raised before SetRecord and Created after it, so listeners drop the
                // old series before the new ones exist. OnSeriesChanged refreshes the cursor only
                // on Created.
                OnSeriesChanged(PlotSeriesEvent.Cleared);

                PlotHandler?.SetRecord(value.Model);

                foreach (StaticPlotSensorViewModel psv in PlotSensors)
                {
                    // Each sensor view model refreshes its static configuration from the newly set
                    // record before Created is raised.
                    psv.OnStaticConfigUpdated();
                }

                OnSeriesChanged(PlotSeriesEvent.Created);
            }
            else
            {
                // A null selection clears the plotted series but keeps the handler's records.
                PlotHandler?.Clear();
                OnSeriesChanged(PlotSeriesEvent.Cleared);
            }
        }

        protected virtual void RecordDescrsUpdated()
        {
        }

        /// <summary>
        /// Matches on the concrete sensor type. Acceleration and trigger sensors get their own view
        /// models, and any other sensor gets the base view model.
        /// </summary>
        private static StaticPlotSensorViewModel CreateViewModel(IStaticPlotSensor sens)
        {
            return sens switch
            {
                V1_0_0.AccStaticSensor acc => new V1_0_0.AccStaticSensorViewModel(acc),
                V1_0_0.TrgStaticSensor trg => new V1_0_0.TrgStaticSensorViewModel(trg),
                _ => new StaticPlotSensorViewModel(sens),
            };
        }

        /// <summary>
        /// Removes the handler's data and both lists, then sets the selection to null. Through
        /// SetSelectedRecord, that also clears the plot and raises Cleared.
        /// </summary>
        public void RecordsRemove()
        {
            PlotHandler?.Remove();
            _records = null;
            _recordDescrs = null;

            PlotSensors = Array.Empty<StaticPlotSensorViewModel>();

            OnPropertyChanged(nameof(RecordDescrs));
            SelectedRecordDescr = null;
        }

        /// <summary>
        /// Unlike RecordsRemove, this clears only the plotted series and tells listeners. Records,
        /// descriptors and the selection stay as they are.
        /// </summary>
        public void KillEmAll()
        {
            PlotHandler?.Clear();
            OnSeriesChanged(PlotSeriesEvent.Cleared);
        }

        /// <summary>
        /// Exports tha currently loaded records as csv
        /// the directory dirPath might be duplicated here
        /// because the records may have mixed tickrates.
        /// So every group with the same tickrate needs his own
        /// subfolder for export.
        /// </summary>
        /// <param name="dirPath"></param>
        public void ExportCSV(string dirPath)
            => RecordPlotHandler.ExportCSV(PlotHandler, dirPath);

        /// <summary>
        /// Reads times from the plot's axis with seconds as the unit. It is built once and then
        /// reused.
        /// </summary>
        private PlotAxisTimeRangeProvider DefaultRangeProvider
        {
            get
            {
                defaultRangeProvider ??= new PlotAxisTimeRangeProvider(PlotVM, new SecondsTimeSource());
                return defaultRangeProvider;
            }
        }

        protected ITimeRangeProvider TimeRangeProvider => PlotHandler.TimeSource;

        /// <summary>
        /// Tells the nullable analysis that TimeRangeProvider is not null when this returns true.
        /// </summary>
        [MemberNotNullWhen(true, nameof(TimeRangeProvider))]
        public bool HasTimeRangeProvider => TimeRangeProvider != null;

        /// <summary>
        /// Chooses the handler's time source when there is one, and the axis-based default
        /// otherwise. The ITimeSource casts below require the chosen provider to implement that
        /// interface too.
        /// </summary>
        ITimeRangeProvider ActualTimeRangeProvider
            => HasTimeRangeProvider ? TimeRangeProvider : DefaultRangeProvider;


        public double GetMaxTime()
            => ActualTimeRangeProvider.GetMaxTime();
        public (double, double) GetTimeRange()
            => ActualTimeRangeProvider.GetTimeRange();
        public double GetMinTime()
            => ActualTimeRangeProvider.GetMinTime();
        public uint GetTickValue(double X)
            => ((ITimeSource)ActualTimeRangeProvider).GetTickValue(X);
        public double GetTickDouble(double X)
            => ((ITimeSource)ActualTimeRangeProvider).GetTickDouble(X);
        public double GetXTimeValue(uint Tick)
            => ((ITimeSource)ActualTimeRangeProvider).GetXTimeValue(Tick);

        public double FromSeconds(double seconds)
            => ((ITimeSource)ActualTimeRangeProvider).FromSeconds(seconds);

        public double ToSeconds(double X)
            => ((ITimeSource)ActualTimeRangeProvider).ToSeconds(X);


        public event PlotSeriesEventCallback SeriesChanged;
        /// <summary>
        /// Every listener gets every event. The cursor control is told only on Created, after the
        /// listeners have been called.
        /// </summary>
        public void OnSeriesChanged(PlotSeriesEvent ev)
        {
            SeriesChanged?.Invoke(new PlotSeriesEventArgs { ev = ev });

            if (ev == PlotSeriesEvent.Created)
            {
                PlotCursorControlVM.SeriesCreated();
            }
        }
    }
}
