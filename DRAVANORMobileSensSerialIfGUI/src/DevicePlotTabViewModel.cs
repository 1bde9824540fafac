using System.Diagnostics.CodeAnalysis;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Abstract class for device control tabs that provide a Plot.
    /// </summary>
    public abstract class DevicePlotTabViewModel
        : DeviceCtrlTabViewModel
        , ITimeRangeProvider
        , IPlotSeriesEventHandler
    {
        /// <summary>
        /// The plot whose axes back the default time range provider.
        /// </summary>
        public abstract TimePlotViewModel PlotVM { get; }

        /// <summary>
        /// The ITimeProvider that can be used if the TimeRangeProvider is unknown.
        /// </summary>
        private PlotAxisTimeRangeProvider? defaultRangeProvider;

        /// <summary>
        /// The actual Time Range Provider that provides the time range for
        /// x-axes time settings.
        ///
        /// If <see cref="TimeRangeProvider"/> is not set, then this property
        /// is a <see cref="PlotAxisTimeRangeProvider"/> where no maximum axis time is
        /// set, a minimum that is always zero and a maximum visible time range that
        /// is always 30 seconds.
        /// </summary>
        protected abstract ITimeRangeProvider? TimeRangeProvider { get; }

        /// <summary>
        /// True if a time range provider is set.
        /// Is false when the default time range provider is used.
        /// </summary>
        [MemberNotNullWhen(true, nameof(TimeRangeProvider))]
        public bool HasTimeRangeProvider => TimeRangeProvider != null;

        /// <summary>
        /// The default <see cref="ITimeRangeProvider"/> that is used
        /// if <see cref="ITimeRangeProvider"/> is not set.
        /// </summary>
        private PlotAxisTimeRangeProvider DefaultRangeProvider
        {
            get
            {
                // Created lazily on first use, so PlotVM is read only after the derived
                // constructor has set it up.
                defaultRangeProvider ??= new PlotAxisTimeRangeProvider
                    ( PlotVM
                    , new SecondsTimeSource()
                    );
                return defaultRangeProvider;
            }
        }

        /// <summary>
        /// The actual current time range provider.
        /// Is either the current <see cref="TimeRangeProvider"/> or a default
        /// <see cref="PlotAxisTimeRangeProvider"/> instance that provides a
        /// time range of 0..30 Seconds without a maximum.
        /// </summary>
        private ITimeRangeProvider ActualTimeRangeProvider
        {
            get
            {
                // While no provider is set, for example before a stream is created, every time
                // query falls back to the default provider.
                if (!HasTimeRangeProvider)
                    return DefaultRangeProvider;

                return TimeRangeProvider;
            }
        }

        public DevicePlotTabViewModel(IMobileSensViewModelProvider deviceVMProvider)
            : base(deviceVMProvider)
        {
            
        }

        /// <inheritdoc />
        public double GetMaxTime() => ActualTimeRangeProvider.GetMaxTime();

        /// <inheritdoc/>
        public (double, double) GetTimeRange() => ActualTimeRangeProvider.GetTimeRange();

        /// <inheritdoc />
        public double GetMinTime() => ActualTimeRangeProvider.GetMinTime();

        /// <inheritdoc />
        public uint GetTickValue(double X) => ActualTimeRangeProvider.GetTickValue(X);

        /// <inheritdoc />
        public double GetTickDouble(double X) => ActualTimeRangeProvider.GetTickDouble(X);

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick) => ActualTimeRangeProvider.GetXTimeValue(Tick);

        /// <inheritdoc />
        public double FromSeconds(double seconds) => ActualTimeRangeProvider.FromSeconds(seconds);

        /// <inheritdoc />
        public double ToSeconds(double X) => ActualTimeRangeProvider.ToSeconds(X);

        public event PlotSeriesEventCallback? SeriesChanged;

        /// <summary>
        /// Wraps the series event in a new event object for subscribers; nothing is raised when
        /// there are no subscribers.
        /// </summary>
        public void OnSeriesChanged(PlotSeriesEvent ev)
        {
            if (SeriesChanged != null)
                SeriesChanged(new ()
                {
                    ev = ev
                });
        }
    }
}
