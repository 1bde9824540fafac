using OxyPlot.Series;
using DRAVANOR.GUI;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// The viewmodel for filtering the series of a plot.
    /// </summary>
    public class FilterControlViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// A field used for storing the <see cref="SelectedSeries"/> property.
        /// </summary>
        private LineSeriesViewModel _selectedSeries = null;
        /// <summary>
        /// The selected series of the plot from a given ViewModel.
        /// </summary>
        public LineSeriesViewModel SelectedSeries
        {
            // Changing the selection re-evaluates which filter and delete commands are enabled,
            // since both depend on whether the series is already filtered.
            get => _selectedSeries;
            set
            {
                SetProperty(ref _selectedSeries, value);

                CmdFilter.OnCanExecuteChanged();
                CmdDeleteFiltered.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// The command to add a filtered series
        /// </summary>
        public RelayCommand CmdFilter { get; }
        /// <summary>
        /// The command to add filtered <see cref="Series"/> for any selected series.
        /// </summary>
        public RelayCommand CmdFilterAll { get; }
        /// <summary>
        /// The command to remove a given filtered series
        /// </summary>
        public RelayCommand CmdDeleteFiltered { get; }
        /// <summary>
        /// The command to remove all filtered series
        /// </summary>
        public RelayCommand CmdDeleteAllFiltered { get; }

        /// <summary>
        /// A collection to store different filtered series
        /// </summary>
        private readonly ObservableCollection<LineSeriesViewModel> filteredSeries = new();
        /// <summary>
        /// The collection to store all filtered series viewmodels
        /// </summary>
        public ObservableCollection<LineSeriesViewModel> FilteredSeries => filteredSeries;

        /// <summary>
        /// Get or sets an interface for handling MeasurementSeriesEvents.
        /// Is used to inform the handler of the IPlot of any changes in the plot.
        /// </summary>
        public IPlotSeriesEventHandler seriesEventHandler;
        /// <summary>
        /// Gets or sets the SeriesEventHandler of the viewmodel.
        /// </summary>
        public IPlotSeriesEventHandler SeriesEventHandler
        {
            get => seriesEventHandler;
            set
            {
                // The old handler is detached first so it no longer calls back into this view
                // model after being replaced.
                if(seriesEventHandler is not null) // Unsubscribe from old eventhandler, if one exists
                {
                    seriesEventHandler.SeriesChanged -= SeriesEventHandler_SeriesChanged;
                }

                seriesEventHandler = value;

                if(seriesEventHandler is not null) // Subscribe to the new eventhandler, if it is not null
                {
                    seriesEventHandler.SeriesChanged += SeriesEventHandler_SeriesChanged;
                }
            }
        }

        /// <summary>
        /// Callback, to be called if the plot will clear.
        /// </summary>
        /// <param name="e"><see cref="PlotSeriesEventArgs"/> with the <see cref="PlotSeriesEvent"/>.</param>
        private void SeriesEventHandler_SeriesChanged(PlotSeriesEventArgs e)
        {
            // A cleared plot has already lost its series, so the filtered list is emptied to
            // match; iterating a copy allows removal during the loop.
            if(e.ev == PlotSeriesEvent.Cleared)
            {
                foreach (LineSeriesViewModel filteredSeriesViewModel in filteredSeries.ToArray())
                {
                    Remove(filteredSeriesViewModel);
                }
            }
        }

        /// <summary>
        /// A field used for storing the <see cref="CutOffFrequency"/> property.
        /// </summary>
        private double cutOffFrequency = 10d;
        /// <summary>
        /// The cutoff frequency of the filter.
        /// </summary>
        public string CutOffFrequency
        {
            // The value is parsed and shown with the current culture; unparsable input is ignored
            // and the previous value stays.
            get => cutOffFrequency.ToString();
            set
            {
                if (double.TryParse(value, out double result))
                {
                    cutOffFrequency = result;
                    OnPropertyChanged(nameof(CutOffFrequency));
                }
            }
        }
        /// <summary>
        /// The selectedseries, that is going to be filtered.
        /// </summary>
        public LineSeries Model => SelectedSeries?.Model;

        /// <summary>
        /// Returns a list of all <see cref="LineSeries"/> contiaining at least one datapoint .
        /// </summary>
        public ObservableCollection<LineSeriesViewModel> AvailableSeries =>
            new ObservableCollection<LineSeriesViewModel>(_plotVM.Series.GetLineSeriesVMsWithData());

        /// <summary>
        /// Checks if a selectable <see cref="Series"/> is currently selected.
        /// </summary>
        [MemberNotNullWhen(true, "SelectedSeries")]
        public bool IsSelectedValid => Model is not null;
        /// <summary>
        /// Check if a selectable <see cref="Series"/> is not filtered already.
        /// </summary>
        [MemberNotNullWhen(true, "SelectedSeries")]
        public bool IsFilterable => IsSelectedValid && !FilteredSeries.Contains(SelectedSeries);
        /// <summary>
        /// Checks if the selectable <see cref="Series"/> is already filtered.
        /// </summary>
        [MemberNotNullWhen(true, "SelectedSeries")]
        public bool IsRemoveable => IsSelectedValid && FilteredSeries.Contains(SelectedSeries);

        /// <summary>
        /// A field used for storing the viewmodel for the plot seting the selectable series.
        /// </summary>
        private readonly ITimePlotViewModel _plotVM;

        /// <summary>
        /// Creates a new instance of class <see cref="FilterControlViewModel"/>.
        /// </summary>
        /// <param name="plotVM"> A viewmodel for a plot.</param>
        public FilterControlViewModel(ITimePlotViewModel plotVM)
        {
            // Setting up fields and commands

            _plotVM = plotVM;

            // Each can-execute check is re-evaluated only when OnCanExecuteChanged is raised, as
            // the SelectedSeries setter does.
            CmdFilter = new RelayCommand(OnFilter, () => IsFilterable);
            CmdFilterAll = new RelayCommand(OnFilterAll, () => (_plotVM?.Series?.Count ?? 0) > 0);
            CmdDeleteFiltered = new RelayCommand(OnDeleteSelected, () => IsRemoveable);
            CmdDeleteAllFiltered = new RelayCommand(OnDeleteAllFiltered, () => (FilteredSeries?.Count ?? 0) > 0);
        }

        /// <summary>
        /// Filters a give <see cref="LineSeries"/> if it is not already filtered and has enough data.
        /// </summary>
        /// <param name="series">The series which is going to be filtered.</param>
        private void Filter(LineSeries series)
        {
            // This compares a view model with a LineSeries, so the check does not match a series
            // by its model unless Equals handles that.
            if (!FilteredSeries.Any(_vm => _vm.Equals(series)))
            {
                // The x range is converted to seconds so the cutoff is in Hz; with the default 10
                // Hz, content above 10 Hz is attenuated.
                double[] filtered = Butterworth.ButterworthLowPass(series.GetYData().ToArray(), series.GetXRangeInSeconds(_plotVM.TimeRangeProvider), cutOffFrequency);

                // An empty or null filter result adds nothing, but the plot is still refreshed
                // below.
                if (filtered is not null && filtered.Length != 0)
                {
                    LineSeries newSeries = new()
                    {
                        Title = $"{series.Title}(Filtered)[{cutOffFrequency:f2} Hz]",
                        XAxisKey = series.XAxis.Key,
                        YAxisKey = series.YAxis.Key,
                        CanTrackerInterpolatePoints = false,
                        TrackerFormatString = series.TrackerFormatString,
                    };
                    // The series is configured before data is merged so that the merged points use
                    // its settings.
                    newSeries.Configure();

                    // Filtered y values are paired with the x values of the source series, so both
                    // arrays must match point for point.
                    newSeries.CreateDataMergedFromSeriesX(series, filtered);

                    LineSeriesViewModel vm = new(newSeries);

                    // The series is added to the plot before it is recorded here, so Remove can
                    // later take it out of both.
                    _plotVM.AddActive(vm);
                    FilteredSeries.Add(vm);
                    _plotVM.InvalidatePlot(true);
                }

                // Refresh to update the views of the new or of changes to the series
                _plotVM.Invalidate();
            }
        }

        /// <summary>
        /// Filters the <see cref="SelectedSeries"/> on the plot.
        /// </summary>
        private void OnFilter()
        {
            if (IsFilterable)
            {
                LineSeries toFilter = SelectedSeries.Model;
                if (toFilter is not null)
                {
                    Filter(toFilter);
                }
            }

            //Informs the IPlot to reevaluate its data_manager for changes.
            SeriesEventHandler?.OnSeriesChanged(PlotSeriesEvent.Created);
        }

        /// <summary>
        /// Filters all <see cref="Series"/> of the plot.
        /// </summary>
        private void OnFilterAll()
        {
            // Only active line series that are not themselves filtered copies are filtered; the
            // list is copied first because Filter adds to the plot.
            if (_plotVM.ActiveSeries?.Count > 0)
            {
                // Vms just used for creating a series, there is currently no direct interface for plots to generaterate filtered series.
                foreach (LineSeries s in _plotVM.ActiveSeries.OfType<LineSeriesViewModel>()
                    .Where(lsm => !FilteredSeries.Contains(lsm))
                    .Select(ls => ls.Model)
                    .ToArray())
                {
                    Filter(s);
                }
            }

            //Informs the IPlot to reevaluate its data_manager for changes.
            SeriesEventHandler?.OnSeriesChanged(PlotSeriesEvent.Created);
        }

        /// <summary>
        /// Deletes the <see cref="SelectedSeries"/> on the plot.
        /// </summary>
        private void OnDeleteSelected()
        {
            if (IsRemoveable)
            {
                Remove(SelectedSeries);
            }

            //Informs the IPlot to reevaluate its data_manager for changes.
            SeriesEventHandler?.OnSeriesChanged(PlotSeriesEvent.Created);
        }

        /// <summary>
        /// Deletes all filtered <see cref="Series"/> from the plot.
        /// </summary>
        private void OnDeleteAllFiltered()
        {
            // A copy is iterated because Remove changes FilteredSeries.
            foreach (LineSeriesViewModel series in FilteredSeries.ToArray())
            {
                Remove(series);
            }

            _plotVM.InvalidatePlot();
            //Informs the IPlot to reevaluate its data_manager for changes.
            SeriesEventHandler?.OnSeriesChanged(PlotSeriesEvent.Created);
        }

        /// <summary>
        /// Removes a given filtered series from the plot and the viewmodels.
        /// </summary>
        /// <param name="series">The filtered series to remove.</param>
        private void Remove(LineSeriesViewModel series)
        {
            // The series is removed from the plot and from the list together so that the two stay
            // consistent.
            _plotVM.Remove(series);
            FilteredSeries.Remove(series);
            _plotVM.InvalidatePlot();
        }

        /// <summary>
        /// Disposes the underlying <see cref="IPlotSeriesEventHandler"/>, if it acrive.
        /// </summary>
        public void Dispose()
        {
            // Only the subscription is released; the handler itself is not disposed.
            if (seriesEventHandler is not null)
            {
                seriesEventHandler.SeriesChanged -= SeriesEventHandler_SeriesChanged;
                seriesEventHandler = null;
            }
        }
    }
}
