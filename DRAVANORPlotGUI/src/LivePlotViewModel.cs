using System;
using System.Collections.Generic;
using System.ComponentModel;
using OxyPlot;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// A view model for a live time plot.
    /// </summary>
    public class LivePlotViewModel : TimePlotViewModel, ILivePlotViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Default maximum time range for time axis equal to <c>10d</c> in seconds.
        /// </summary>
        public const double XMaxRangeDefaultSecond = 10d;

        /// <summary>
        /// Whether the plot should be zoomed automatically.
        /// </summary>
        private bool autoZoom;

        /// <summary>
        /// Maximum time range for time axis in seconds.
        /// </summary>
        private double maxRangeTime = XMaxRangeDefaultSecond;

        /// <summary>
        /// MaxRangeTime as string.
        /// </summary>
        private string maxRangeTimeS = XMaxRangeDefaultSecond.ToString();

        /// <summary>
        /// Without series view models; IsActive starts false, so changes to the settings redraw at
        /// once.
        /// </summary>
        public LivePlotViewModel(PlotModel model,
                                 PlotController controller,
                                 ITimeRangeProvider timeRangeProvider)
            : base(model, controller, timeRangeProvider)
        { }

        public LivePlotViewModel(PlotModel model,
                                 PlotController controller,
                                 ITimeRangeProvider timeRangeProvider,
                                 IEnumerable<XYAxisSeriesViewModel> seriesVms, bool setActive = true)
            : base(model, controller, timeRangeProvider, seriesVms, setActive)
        { }

        /// <summary>
        /// Whether the plot is currently active.
        /// </summary>
        public bool IsActive { get; private set; } = false;

        /// <summary>
        /// Updates the time axis to be ready for the data.
        /// </summary>
        public void InitView()
        {
            xAxisTime.Minimum = 0;
            xAxisTime.AbsoluteMinimum = xAxisTime.Minimum;
            // The visible window ends at 99% of MaxRangeTime, for example 9.9 s of a 10 s range,
            // which leaves headroom before panning starts.
            xAxisTime.Maximum = TimeRangeProvider.FromSeconds(MaxRangeTime * 0.99);
            xAxisTime.AbsoluteMaximum = xAxisTime.Maximum;
        }

        public override void UpdateView()
        {
            // While running with auto view off, the axis keeps the user's zoom and is not reset.
            if (!IsActive || IsAutoView)
            {
                xAxisTime.Reset();
                try
                {
                    (double timeMin, double timeMax) = TimeRangeProvider.GetTimeRange();
                    // With auto pan, a short recording is still shown over the full 99% window
                    // instead of being stretched to fit.
                    if (AutoPan && timeMax < TimeRangeProvider.FromSeconds(MaxRangeTime * 0.99))
                    {
                        timeMax = TimeRangeProvider.FromSeconds(MaxRangeTime * 0.99);
                    }

                    xAxisTime.Minimum = timeMin;
                    xAxisTime.Maximum = timeMax;

                    // Once the data span exceeds the window, 1% of the range is added past the
                    // newest point, for example 0.1 s for 10 s.
                    if (timeMax - timeMin > TimeRangeProvider.FromSeconds(MaxRangeTime * 0.99))
                    {
                        xAxisTime.Maximum = timeMax + TimeRangeProvider.FromSeconds(MaxRangeTime * 0.01);
                        xAxisTime.AbsoluteMaximum = xAxisTime.Maximum;
                        if (AutoPan)
                        {
                            xAxisTime.Minimum = xAxisTime.Maximum - TimeRangeProvider.FromSeconds(MaxRangeTime);
                        }
                    }
                }
                catch (ObjectDisposedException)
                { }
            }

            base.UpdateView();
        }

        /// <summary>
        /// The maximum time range for the time axis in seconds.
        /// </summary>
        public double MaxRangeTime
        {
            get => maxRangeTime;
            set
            {
                // While running, the next update applies the new range; when stopped the view is
                // redrawn immediately.
                SetProperty(ref maxRangeTime, value);
                if (!IsActive)
                    UpdateView();
            }
        }

        /// <summary>
        /// String representation of the maximum time range for the time axis in seconds.
        /// </summary>
        public string MaxRangeTimeS
        {
            get => maxRangeTimeS;
            set
            {
                maxRangeTimeS = value;
                // Text that does not parse leaves MaxRangeTime unchanged, and the validation
                // indexer reports the error.
                if (double.TryParse(value, out double number))
                {
                    MaxRangeTime = number;
                }
                OnPropertyChanged(nameof(MaxRangeTimeS));
            }
        }

        /// <summary>
        /// Whether the plot should be panned automatically.
        /// </summary>
        public bool AutoPan
        {
            get => autoPan;
            set
            {
                SetProperty(ref autoPan, value);
                UpdateTimeAxisSettings();
                if (!IsActive)
                    UpdateView();
            }
        }

        /// <summary>
        /// Panning is on by default, so IsAutoView starts true.
        /// </summary>
        private bool autoPan = true;

        /// <summary>
        /// Whether the plot should be zoomed automatically.
        /// </summary>
        public bool AutoZoom
        {
            get => autoZoom;
            set
            {
                SetProperty(ref autoZoom, value);
                UpdateTimeAxisSettings();
                if (!IsActive)
                    UpdateView();
            }
        }

        /// <summary>
        /// Whether the plot should be updated automatically.
        /// </summary>
        public bool IsAutoView => AutoPan || AutoZoom;

        /// <summary>
        /// Resets the zoom of the plot and calls the <c>UpdateView</c> method if the plot
        /// is not active.
        /// </summary>
        public override void OnResetZoom()
        {
            base.OnResetZoom();
            if (!IsActive)
            {
                UpdateView();
            }
        }

        /// <summary>
        /// Starts the plot if it is not already active.
        /// </summary>
        public void Start()
        {
            if (IsActive)
            {
                return;
            }

            // Only sets the flag; no data collection starts here.
            IsActive = true;
        }

        /// <summary>
        /// Stops the plot if it is active and updates the view.
        /// </summary>
        public void Stop()
        {
            if (!IsActive)
            {
                return;
            }
            // Runs the final view update while still marked active, so it follows the auto view
            // settings of the running plot.
            lock (this)
            {
                UpdateView();
            }
            IsActive = false;
        }

        /// <summary>
        /// A null name is treated as empty, so this returns the errors of all properties.
        /// </summary>
        public string Error => this[null];

        public string this[string propertyName]
        {
            get
            {
                string result = string.Empty;
                // An empty or null name checks every property, as IDataErrorInfo expects.
                propertyName ??= string.Empty;

                // Maximum time range for the time axis.
                if (propertyName == string.Empty || propertyName == nameof(MaxRangeTimeS))
                {
                    if (!double.TryParse(MaxRangeTimeS, out double _))
                    {
                        result += nameof(MaxRangeTimeS) + " has to be a valid double" + Environment.NewLine;
                    }
                }

                // Trims the last newline; no error gives an empty string.
                return result.TrimEnd();
            }
        }
    }
}
