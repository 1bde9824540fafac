using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Chart model for time-series plots: keeps a list of plotted series, a subset of active series
    /// that drive the axis bounds, and one time axis keyed "Time".
    /// </summary>
    public class TimePlotViewModel : MouseManipAnnotPlotViewModel, ITimePlotViewModel
    {
        /// <summary>
        /// Key for time axis
        /// </summary>
        public const string TimeAxisKey = "Time";

        /// <summary>
        /// Both collections are reassigned in the seriesVms constructor, so they are readonly only
        /// after construction; callers should read them through Series and ActiveSeries.
        /// </summary>
        private readonly ObservableCollection<XYAxisSeriesViewModel> series = new();
        private readonly ObservableCollection<XYAxisSeriesViewModel> activeSeries = new();
        private LinearAxis _yAxisCursor;

        /// <summary>
        /// Plot used by view
        /// </summary>
        /// <param name="model"></param>
        /// <param name="controller"></param>
        /// <param name="timeRangeProvider"></param>
        public TimePlotViewModel(PlotModel model, PlotController controller, ITimeRangeProvider timeRangeProvider) : base(model, controller)
        {
            TimeRangeProvider = timeRangeProvider;
            // Setup runs before the seriesVms constructor body, so a newly created time axis never
            // sees the series passed there.
            Setup();
        }

        /// <summary>
        /// Alternative constructor with specifying series to be added to plot
        /// </summary>
        /// <param name="model"></param>
        /// <param name="controller"></param>
        /// <param name="timeRangeProvider"></param>
        /// <param name="seriesVms"></param>
        /// <param name="setActive"></param>
        public TimePlotViewModel(PlotModel model, PlotController controller, ITimeRangeProvider timeRangeProvider, IEnumerable<XYAxisSeriesViewModel> seriesVms, bool setActive = true)
            : this(model, controller, timeRangeProvider)
        {
            // The series passed here are only recorded in the collection; they are not added to
            // Model.Series, unlike series passed to Add.
            series = new ObservableCollection<XYAxisSeriesViewModel>(seriesVms);

            if (setActive)
            {
                // Without setActive the active set stays empty, so no series affects the axis
                // bounds until one is added.
                activeSeries = new ObservableCollection<XYAxisSeriesViewModel>(seriesVms);
            }
        }

        public ObservableCollection<XYAxisSeriesViewModel> Series => series;

        public ObservableCollection<XYAxisSeriesViewModel> ActiveSeries => activeSeries;

        /// <summary>
        /// Set the given view models as series affecting the axis bounds
        /// </summary>
        /// <param name="vms"></param>
        public void SetActiveSeries(IEnumerable<XYAxisSeriesViewModel> vms)
        {
            ActiveSeries.Clear();
            // The active set is cleared first, so passing an empty sequence leaves no active
            // series.
            vms.ExecEach(ActiveSeries.Add);
        }

        /// <summary>
        /// Add the given view models as series to the set which affect the axis bounds
        /// </summary>
        /// <param name="vms"></param>
        public void AddActiveSeries(IEnumerable<XYAxisSeriesViewModel> vms)
        {
            // Duplicates are skipped here, unlike the single-item overload below.
            vms.Where(vm => !ActiveSeries.Contains(vm)).ExecEach(ActiveSeries.Add);
        }

        public void AddActiveSeries(XYAxisSeriesViewModel vm)
        {
            // No duplicate check is made, so adding the same view model twice puts it in the
            // active set twice.
            ActiveSeries.Add(vm);
        }

        /// <summary>
        /// Provider for bounds of x axis
        /// </summary>
        public ITimeRangeProvider TimeRangeProvider { get; }

        /// <summary>
        /// True if a <see cref="DateTimeOffsetAxis"/> with unix epochs as labels should be default
        /// </summary>
        public bool DefaultDateTimeAxis { get; set; }

        /// <summary>
        /// Set in every constructor path by Setup, and replaced (not mutated) when the axis kind
        /// changes.
        /// </summary>
        public LinearAxis xAxisTime { get; private set; }

        /// <summary>
        /// Whether time axis is a <see cref="DateTimeAxis"/> instead of a <see cref="LinearAxis"/>
        /// </summary>
        public bool IsDateTimeAxis => xAxisTime is DateTimeOffsetAxis;

        /// <summary>
        /// Set time axis. Reset given linear axis for Time
        /// or create new LinearAxis with key and title Time
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="resetZoom"></param>
        [MemberNotNull(nameof(xAxisTime))]
        public void SetTimeAxis(bool dateTime, bool resetZoom)
        {
            // Switching to the kind already in use returns early, so resetZoom is ignored and the
            // current pan/zoom is kept.
            if (xAxisTime != null)
            {
                if (IsDateTimeAxis == dateTime)
                {
                    return;
                }
                // The old axis is removed before a new one is built; the new one is added at the
                // end, so the model always holds exactly one time axis.
                Model.Axes.Remove(xAxisTime);
            }

            if (dateTime)
            {
                CreateDateTimeOffsetAxis();
            }
            else
            {
                CreateLinearTimeAxis();
            }

            // Position, title and key are set after creation so both axis kinds get the same
            // "Time" key that series refer to.
            xAxisTime.Position = AxisPosition.Bottom;
            xAxisTime.Title = TimeAxisKey;
            xAxisTime.Key = TimeAxisKey;

            // Absolute limits come from the provider only on reset; otherwise the limits set by
            // the create method stay in place.
            if (resetZoom)
            {
                (xAxisTime.AbsoluteMinimum, xAxisTime.AbsoluteMaximum) = TimeRangeProvider.GetTimeRange();
            }

            // The axis is added last so the model never holds a partly configured time axis.
            Model.Axes.Add(xAxisTime);
        }

        /// <summary>
        /// Create a <see cref="LinearAxis"/> with unit in seconds starting at 0 seconds
        /// </summary>
        [MemberNotNull(nameof(xAxisTime))]
        private void CreateLinearTimeAxis()
        {
            // Seconds axis; AbsoluteMinimum 0 stops panning into negative time.
            xAxisTime = new LinearAxis
            {
                AbsoluteMinimum = 0,
                Unit = "s",
            };
        }

        /// <summary>
        /// Create a <see cref="DateTimeOffsetAxis"/> with the default time of 20 seconds centered around
        /// the current date and time 
        /// </summary>
        [MemberNotNull(nameof(xAxisTime))]
        private void CreateDateTimeOffsetAxis()
        {
            // The offset is fixed when the axis is created, so labels are relative to that moment
            // and not to later clock time.
            DateTimeOffsetAxis axis = new()
            {
                DateTimeOffset = DateTime.Now, AbsoluteMinimum = 0,
            };

            const double defaultTime = 20;
            // 20 s as a fraction of a day, since date-time axis values are in days: 20 / 86400 ≈
            // 0.000231.
            double defaultDurationDays = Axis.ToDouble(TimeSpan.FromSeconds(defaultTime).TotalDays);

            // The window spans the offset minus and plus 20 s, so the visible range is 40 s wide
            // and not 20 s.
            axis.Minimum = DateTimeAxis.ToDouble(axis.DateTimeOffset) - defaultDurationDays;
            axis.Maximum = DateTimeAxis.ToDouble(axis.DateTimeOffset) + defaultDurationDays;
            
            xAxisTime = axis;
        }

        /// <summary>
        /// Setup the model's underlying PlotModel by getting or creating the axis elements
        /// </summary>
        [MemberNotNull(nameof(xAxisTime))]
        private void Setup()
        {
            // An existing linear X axis in the model is reused as is, with its current range, and
            // DefaultDateTimeAxis is not consulted.
            LinearAxis timeAxis = Model.GetLinearXAxis();
            // used to save time and range information (pan and zoom);
            // finds Time axis or the first LinearAxis present in PlotModel
            if (timeAxis != null)
            {
                xAxisTime = timeAxis;
                return;
            }

            // DefaultDateTimeAxis is still false when this runs from the constructor, because an
            // object initializer is applied only after the constructor, so the seconds axis is
            // created.
            SetTimeAxis(DefaultDateTimeAxis, false);
        }

        /// <summary>
        /// Adopts the model's linear Y axis if there is one; when there is none, YAxis keeps its
        /// previous value.
        /// </summary>
        public void SetupYAxis()
        {
            // have a model axis readily available to add to the PlotModel?
            LinearAxis yAxis = Model.GetLinearYAxis();
            if (yAxis != null)
            {
                YAxis = yAxis;
            }
        }

        private static PlotModel CreateModel()
        {
            var model = new PlotModel();
            // Keeps the left and bottom border widths and sets top and right to zero, so only the
            // axis sides have a frame.
            model.PlotAreaBorderThickness = new OxyThickness(model.PlotAreaBorderThickness.Left, 0, 0, model.PlotAreaBorderThickness.Bottom);
            model.EdgeRenderingMode = EdgeRenderingMode.PreferSpeed;
            return model;
        }

        public override void CleanUp()
        {
            // Views are refreshed before the base class releases its resources.
            Invalidate();
            base.CleanUp();
        }

        /// <summary>
        /// Invalidate all views
        /// </summary>
        public virtual void Invalidate()
        {
            UpdateView();
            foreach (XYAxisSeriesViewModel viewModel in Series)
            {
                viewModel.Invalidated();
            }
        }

        /// <summary>
        /// Setting XMin or XMax changes only the axis; the plot is not redrawn here.
        /// </summary>
        public double XMin
        {
            get => xAxisTime.Minimum;
            set
            {
                xAxisTime.Minimum = value;
                OnPropertyChanged(nameof(XMin));
            }
        }

        public double XMax
        {
            get => xAxisTime.Maximum;
            set
            {
                xAxisTime.Maximum = value;
                OnPropertyChanged(nameof(XMax));
            }
        }

        public IPlotView PlotView => Model.PlotView;

        public LinearAxis yAxisCursor
        {
            get => _yAxisCursor;
            // Init-only: the cursor axis is added to the model when the object is initialised, so
            // it can be set only once.
            init
            {
                _yAxisCursor = value;
                Model.Axes.Add(_yAxisCursor);
            }
        }

        public void UpdateTimeAxisSettings()
        {
            OnResetZoom();
        }

        public void Add(XYAxisSeriesViewModel series)
        {
            // Duplicates are detected with Equals; marker state is applied before the series
            // reaches the model so it first renders with the current setting.
            if (!Series.Any(item => item.Equals(series)))
            {
                Series.Add(series);
                series.Model.UpdateMarkers(MarkersEnabled);
                Model.Series.Add(series.Model);
            }
        }

        public void AddActive(XYAxisSeriesViewModel series)
        {
            Add(series);
            AddActiveSeries(series);
        }

        public XYAxisSeriesViewModel GetSeriesViewModel(XYAxisSeries series)
        {
            foreach (XYAxisSeriesViewModel viewModel in Series)
            {
                // Matched by reference to the OxyPlot series; null when the series is not owned by
                // this view model.
                if (ReferenceEquals(viewModel.Model, series))
                {
                    return viewModel;
                }
            }

            return null;
        }

        public void Remove(XYAxisSeries series)
        {
            // This compares a view model with a raw series through Equals, so it finds a match
            // only if the view model's Equals accepts an XYAxisSeries.
            XYAxisSeriesViewModel viewModel = Series.FirstOrDefault(vm => vm.Equals(series));
            if (viewModel != null)
            {
                Remove(viewModel);
            }
        }

        public void Remove(XYAxisSeriesViewModel vm)
        {
            // The series is removed from the model and from both collections so that it no longer
            // affects drawing or bounds.
            Model.Series.Remove(vm.Model);
            Series.Remove(vm);
            if (ActiveSeries.Contains(vm))
            {
                ActiveSeries.Remove(vm);
            }
        }

        /// <summary>
        /// Init values to get autoscaled field when doing Update Model
        /// </summary>
        public void InitView()
        {
            (double min, double max) = TimeRangeProvider.GetTimeRange();
            // Both the visible range and the absolute limits are set to the provider's range, so
            // the user cannot pan or zoom out beyond it.
            xAxisTime.Minimum = min;
            xAxisTime.AbsoluteMinimum = min;
            xAxisTime.Maximum = max;
            xAxisTime.AbsoluteMaximum = max;
            InvalidatePlot();
        }
    }
}
