namespace DRAVANOR.Plot.GUI
{
    using DRAVANOR.GUI;

    /// <summary>
    /// The view model of <see cref="PlotControl"/>. Provides means to determine
    /// which of the available options of <see cref="PlotView"/> are enabled or not.
    /// Will be bound to the PlotControl.
    /// </summary>
    public class PlotControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Whether the grid of the plot view should be enabled.
        /// </summary>
        private bool gridEnabled;
        /// <summary>
        /// Whether the marker of the plot view should be enabled.
        /// </summary>
        private bool markersEnabled;

        /// <summary>
        /// Backing field for SeriesEventHandler; assigning it directly skips the subscribe and
        /// unsubscribe steps, so go through the property.
        /// </summary>
        public IPlotSeriesEventHandler seriesEventHandler;

        public IPlotViewModel PlotVM { get; }

        /// <summary>
        /// Grid and markers start disabled, and nothing is pushed to plotVM here, so the plot keeps
        /// its own state until a flag changes.
        /// </summary>
        public PlotControlViewModel(IPlotViewModel plotVM)
        {
            this.PlotVM = plotVM;
        }

        /// <summary>
        /// Update grid in the plot view.
        /// </summary>
        private void UpdateGrid()
        {
            // Reapplies the stored flag rather than a new value, so a show or hide event restores
            // the user's choice.
            UpdateGrid(GridEnabled);
        }

        /// <summary>
        /// Update markers in the plot view.
        /// </summary>
        private void UpdateMarkers()
        {
            UpdateMarkers(MarkersEnabled);
        }

        /// <summary>
        /// Update the visibility of grid in plot view.
        /// </summary>
        /// <param name="enable">If grid should be enabled</param>
        private void UpdateGrid(bool enable)
        {
            PlotVM.UpdateGrid(enable);
        }

        /// <summary>
        /// Update the visibility of marker in plot view.
        /// </summary>
        /// <param name="enable">If marker should be enabled</param>
        private void UpdateMarkers(bool enable)
        {
            PlotVM.UpdateMarkers(enable);
        }

        /// <summary>
        /// The value whether the plot view grid is displayed or not.
        /// Is disabled by default.
        /// </summary>
        public bool GridEnabled
        {
            get => gridEnabled;
            set
            {
                // Only a real change reaches the plot view; setting the same value again does no
                // work.
                if (value != gridEnabled)
                {
                    UpdateGrid(value);
                }
                // Stored after the update call, so a throwing PlotVM leaves the old value in
                // place. Unlike MarkersEnabled, no property change is raised here.
                gridEnabled = value;
            }
        }

        /// <summary>
        /// The value whether the plot view markers are displayed or not.
        /// Is disabled by default.
        /// </summary>
        public bool MarkersEnabled
        {
            get => markersEnabled;
            set
            {
                if (value != markersEnabled)
                {
                    UpdateMarkers(value);
                }
                markersEnabled = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(MarkersEnabled));

            }
        }

        /// <summary>
        /// Sets the Event handler for the view.
        /// </summary>
        public IPlotSeriesEventHandler SeriesEventHandler
        {
            get => seriesEventHandler;
            set
            {
                // Unsubscribing the old handler first keeps it from still calling into this view
                // model after being replaced.
                if (seriesEventHandler != null)
                {
                    seriesEventHandler.SeriesChanged -= SeriesEventHandler_SeriesChanged;
                }
                seriesEventHandler = value;
                // Null is accepted and simply leaves the view model without series notifications.
                if (seriesEventHandler != null)
                {
                    seriesEventHandler.SeriesChanged += SeriesEventHandler_SeriesChanged;
                }
            }
        }

        /// <summary>
        /// Checks the <see cref="PlotSeriesEvent"/> of the given <see cref="PlotSeriesEventArgs"/>, <paramref name="e"/> and executes respective action.
        /// </summary>
        /// <param name="e">The plot series event args</param>
        private void SeriesEventHandler_SeriesChanged(PlotSeriesEventArgs e)
        {
            // Only Hide and Show trigger a refresh; other events are ignored.
            switch (e.ev)
            {
                case PlotSeriesEvent.Hide or PlotSeriesEvent.Show:
                    // Showing or hiding series can reset grid and marker state in the plot, so
                    // both stored settings are pushed again.
                    UpdateMarkers();
                    UpdateGrid();
                    break;
            }
        }

        /// <summary>
        /// Removes the event handler.
        /// </summary>
        public void Dispose()
        {
            // Safe to call more than once; the second call finds no handler and does nothing.
            if (seriesEventHandler != null)
            {
                seriesEventHandler.SeriesChanged -= SeriesEventHandler_SeriesChanged;
                seriesEventHandler = null;
            }

        }
    }
}
