/*
 * Owns a single OxyPlot model and controller and rebuilds their contents whenever Log is set.
 * Update detaches the previous handlers, creates new ones from the log through
 * LogPlotHandler.Create, and attaches each to the model and to the line-series view model. It then
 * sets the axis limits to the data. A log that Create rejects leaves the plot empty. Zooming is
 * limited to the zoom-select gesture and a command that zooms to the selected series.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using DRAVANOR;
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.gui;
using DRAVANOR.Plot.GUI.oxy;

namespace MobileSensIf.gui
{
    public class LogPlotViewModel : ViewModelBase
    {
        public PlotController PlotController { get; }

        public PlotModel PlotModel { get; }

        public LineSeriesPlotViewModel LineSeriesVM { get; }

        public PlotControlViewModel PlotControl { get; }

        public IPlotViewModel PlotViewModel { get => LineSeriesVM; }

        public RelayCommand CmdZoomSeries { get; }

        public LogPlotViewModel()
        {
            PlotController = new PlotController();
            PlotModel = new PlotModel();
            LineSeriesVM = new LineSeriesPlotViewModel(PlotModel, PlotController);

            PlotControl = new PlotControlViewModel(PlotViewModel);
            // The default zoom bindings are removed, and the zoom gesture is whatever
            // AddControlZoomSelect binds next.
            PlotController.UnbindDefaultZoom();

            PlotController.AddControlZoomSelect();

            CmdZoomSeries = new RelayCommand(OnZoomSeries, () => SelectedSeries != null);
        }

        private LogPlotHandler[]? PlotHandlers = null;

        private LineSeriesViewModel? _SelectedSeries;

        public LineSeriesViewModel? SelectedSeries { get => _SelectedSeries; set => SetProperty(ref _SelectedSeries, value); }


        private StatisticLog? _log;
        public StatisticLog? Log
        {
            get => _log;
            // Every assignment, including the same instance or null, rebuilds the plot, and this
            // setter raises no property-changed notification.
            set
            {
                _log = value;
                this.Update();
            }
        }

        [MemberNotNullWhen(true, nameof(PlotHandlers))]
        private bool IsAttached => PlotHandlers != null;

        /// <summary>
        /// The line-series view model releases its handlers before each handler removes its series
        /// from the model. Clearing PlotHandlers then lets the next Attach start fresh.
        /// </summary>
        public void Detach()
        {
            if (!IsAttached) return;
            LineSeriesVM.Detach();
            // Each handler removes its own series; the shared axes go with the last one.
            foreach (var PlotHandler in PlotHandlers)
            {
                PlotHandler.Detach();
            }

            PlotHandlers = null;


        }

        /// <summary>
        /// Min and Max throw on an empty array, so these need at least one handler, which means a
        /// log with at least one record.
        /// </summary>
        private static double GetMinTime(LogPlotHandler[] plotHandler)
        {
            return plotHandler.Min(handler => handler.Time.GetMinTime());
        }

        private static double GetMaxTime(LogPlotHandler[] plotHandler)
        {
            return plotHandler.Max(handler => handler.Time.GetMaxTime());
        }

        /// <summary>
        /// Uses the same folding as LogPlotHandler.GetMinMaxY one level higher, across handlers,
        /// and with no handlers it returns the infinite pair.
        /// </summary>
        public static (double, double) GetMinMaxY(LogPlotHandler[] plotHandlers)
        {
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;

            foreach (var provider in plotHandlers)
            {
                (double provMin, double provMax) = provider.GetMinMaxY();
                if (provMin < min) min = provMin;
                if (provMax > max) max = provMax;
            }

            return (min, max);
        }

        /// <summary>
        /// Absolute limits bound how far the user can pan or zoom. Minimum and Maximum then set the
        /// first view to exactly those limits.
        /// </summary>
        private void UpdateAxisZoom(LogPlotHandler[] plotHandlers)
        {
            // These axes exist because each handler's Attach ensured them before this runs.
            DateTimeAxis timeAxis = (DateTimeAxis)PlotModel.GetAxis("Time")!;
            LinearAxis valueAxis = (LinearAxis)PlotModel.GetAxis("Value")!;
            // Resetting first discards any zoom left from the previous log before the new limits
            // apply.
            PlotModel.ResetAllAxes();
            
            timeAxis.AbsoluteMinimum = GetMinTime(plotHandlers);
            timeAxis.AbsoluteMaximum = GetMaxTime(plotHandlers);
            
            (double valueMin, double valueMax) = GetMinMaxY(plotHandlers);
            
            timeAxis.Minimum = timeAxis.AbsoluteMinimum;
            timeAxis.Maximum = timeAxis.AbsoluteMaximum;

            // A flat signal has no spread to pad, so the range becomes 0 to twice the value; for
            // example, all values 5 give 0..10, and all zeros give 0..0.
            if (valueMax == valueMin)
            {
                valueAxis.AbsoluteMinimum = 0;
                valueAxis.AbsoluteMaximum = valueMax * 2;
            }
            else
            {
                // Half the spread is added on each side; for example, values 10..30 have a spread
                // of 20 and a border of 10, giving a range of 0..40.
                double borderLen = (valueMax - valueMin) * .5;
                valueAxis.AbsoluteMinimum = valueMin - borderLen;
                valueAxis.AbsoluteMaximum = valueMax + borderLen;
            }

            valueAxis.Minimum = valueAxis.AbsoluteMinimum;
            valueAxis.Maximum = valueAxis.AbsoluteMaximum;
            
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Each handler is attached to the model before the line-series view model receives it, so
        /// its Series are already filled. UpdateAxisZoom runs last because it reads the axes that
        /// the handlers ensured.
        /// </summary>
        private void Attach(LogPlotHandler[] plotHandlers)
        {
            if (IsAttached)
            {
                this.Detach();
            }

            PlotHandlers = plotHandlers;

            foreach (LogPlotHandler handler in PlotHandlers)
            {
                handler.Attach(PlotModel);
                LineSeriesVM.Attach(handler);
            }

            UpdateAxisZoom(plotHandlers);
        }

        private void Update()
        {
            Detach();

            if (Log == null) return;

            Result<LogPlotHandler[], string> handlerRes = LogPlotHandler.Create(Log);

            // A failed Create is dropped without a message, which leaves the plot empty after the
            // Detach above.
            if (handlerRes.IsError) return;

            Attach(handlerRes.Value);
        }

        private void OnZoomSeries()
        {
            if (SelectedSeries == null) return;
            SelectedSeries.ZoomTo(0.05);
        }
    }
}
