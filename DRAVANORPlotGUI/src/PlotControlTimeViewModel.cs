namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// ViewModel for controlling the time axis of a time plot.
    /// Extends <see cref="PlotControlViewModel"/> to include settings specific to time plots.
    /// </summary>
    public class PlotControlTimeViewModel : PlotControlViewModel
    {
        /// <summary>
        /// Gets the viewmodel for the time plot.
        /// </summary>
        public ITimePlotViewModel TimePlotVM { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotControlTimeViewModel"/> class with the specified <see cref="ITimePlot"/> model.
        /// </summary>
        /// <param name="plotVM">The viewmodel for a time plot.</param>
        public PlotControlTimeViewModel(ITimePlotViewModel plotVM) : base(plotVM)
        {
            TimePlotVM = plotVM;
        }

        /// <summary>
        /// Helper function to directly set the time axis as a datetimeaxis or as a simple axis without date.
        /// </summary>
        /// <param name="enable"><see cref="TimeAxisType.DateTimeAxis"/>, if <paramref name="enable"/> is true; else <see cref="TimeAxisType.Axis"/></param>
        private void SetDateTimeAxis(bool enable)
        {
            // The view model is asked to switch the axis, then zoom is reset because ranges from
            // the old axis type do not carry over.
            TimePlotVM.SetTimeAxis(enable, true);
            TimePlotVM.OnResetZoom();
        }

        /// <summary>
        /// Retrieves whether the underlying model current uses a <see cref="TimeAxisType.DateTimeAxis"/> or a simple numeric based <see cref="TimeAxisType.Axis"/>.
        /// Returns true, if it is a <see cref="TimeAxisType.DateTimeAxis"/>; otherwise false.
        /// </summary>
        private bool useDateTimeAxis => TimePlotVM.IsDateTimeAxis;

        /// <summary>
        /// ViewModel property to get and set whether the underlying model current uses a <see cref="TimeAxisType.DateTimeAxis"/> or a simple numeric based <see cref="TimeAxisType.Axis"/>.
        /// Gets true, if it is a <see cref="TimeAxisType.DateTimeAxis"/>; otherwise false.
        /// Sets <see cref="TimeAxisType.DateTimeAxis"/>, if enabled is true, otherwise <see cref="TimeAxisType.Axis"/>.
        /// </summary>
        public bool UseDateTimeAxis
        {
            get => useDateTimeAxis;
            set
            {
                // Setting the current value does nothing, which avoids an extra zoom reset.
                if (value != useDateTimeAxis)
                {
                    SetDateTimeAxis(value);
                }
            }
        }
    }
}
