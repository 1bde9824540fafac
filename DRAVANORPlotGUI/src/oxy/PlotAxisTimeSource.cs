using System;
using System.Diagnostics.CodeAnalysis;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Implementation of <see cref="ITimeSource"/> which takes its time source from a specified Plot
    /// </summary>
    public class PlotAxisTimeSource : ITimeSource
    {
        private ITimeSource axisTimeSource;
        private readonly ITimeSource BaseTimeSource;
        private LinearAxis lastAxis;
        private readonly TimePlotViewModel PlotVM;

        private ITimeSource AxisTimeSource
        {
            // Tells the nullable analysis that both fields are set once the getter returns.
            [MemberNotNull(nameof(axisTimeSource), nameof(lastAxis))]
            get
            {
                // Rebuilds the adapter whenever the view model swaps its x axis, since each axis
                // type needs its own unit conversion.
                if (axisTimeSource == null || lastAxis == null ||
                    lastAxis != PlotVM.xAxisTime)
                {
                    lastAxis = PlotVM.xAxisTime;
                    axisTimeSource = AxisTimeSourceFactory.Create(lastAxis, BaseTimeSource);
                }

                return axisTimeSource;
            }
        }

        /// <summary>
        /// Creates a new <see cref="PlotAxisTimeSource"/> based on PlotViewModel
        /// </summary>
        /// <param name="plotVM">The plot to base the time source on</param>
        /// <param name="baseTimeSource">The time source which is passed through by the returned time source</param>
        public PlotAxisTimeSource(TimePlotViewModel plotVM, ITimeSource baseTimeSource)
        {
            this.PlotVM = plotVM;
            this.BaseTimeSource = baseTimeSource;
        }

        /// <inheritdoc />
        public double GetZero()
        {
            // Reads the view model's current x axis, so the offset holds before any conversion
            // and after the axis has been swapped.
            if (PlotVM.xAxisTime is not DateTimeOffsetAxis dateTimeAxis) return 0;
        
            // The axis offset as an OxyPlot date value, in days.
            var zero = DateTimeAxis.ToDouble(dateTimeAxis.DateTimeOffset);
            return zero;
        }

        /// <inheritdoc />
        public double GetMin() => PlotVM.XMin;

        /// <inheritdoc />
        public double GetMax() => PlotVM.XMax;

        /// <inheritdoc />
        public double FromSeconds(double seconds)
        {
            return AxisTimeSource.FromSeconds(seconds);
        }

        /// <inheritdoc />
        public double ToSeconds(double X)
        {
            return AxisTimeSource.ToSeconds(X);
        }

        /// <inheritdoc />
        public double GetTickDouble(double X)
        {
            return AxisTimeSource.GetTickDouble(X);
        }

        /// <inheritdoc />
        public uint GetTickValue(double X)
        {
            return AxisTimeSource.GetTickValue(X);
        }

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick)
        {
            return AxisTimeSource.GetXTimeValue(Tick);
        }
    }

    /// <summary>
    /// Implementation of <see cref="ITimeRangeProvider"/> based on the visible range of the *x*-axis of a plot
    /// </summary>
    public class PlotAxisTimeRangeProvider : ITimeRangeProvider
    {
        private readonly PlotAxisTimeSource plotTimeSource;

        /// <summary>
        /// Creates a new  <see cref="PlotAxisTimeRangeProvider"/> based on <paramref name="plotVM"/>
        /// and the underlying Time Source <paramref name="baseTimeSource"/> 
        /// </summary>
        /// <param name="plotVM">The plot on to take the range from</param>
        /// <param name="baseTimeSource">Therime source to base the values off</param>
        public PlotAxisTimeRangeProvider(TimePlotViewModel plotVM, ITimeSource baseTimeSource)
        {
            // Built here so the provider always uses the axis-aware source of the given plot.
            plotTimeSource = new PlotAxisTimeSource(plotVM, baseTimeSource);
        }

        /// <inheritdoc />
        public double FromSeconds(double seconds) => plotTimeSource.FromSeconds(seconds);

        /// <inheritdoc />
        public double ToSeconds(double X) => plotTimeSource.ToSeconds(X);

        /// <inheritdoc />
        public double GetMaxTime() => plotTimeSource.GetMax();

        /// <inheritdoc />
        public double GetMinTime() => plotTimeSource.GetMin();

        /// <inheritdoc />
        public double GetTickDouble(double X) => plotTimeSource.GetTickDouble(X);

        /// <inheritdoc />
        public uint GetTickValue(double X) => plotTimeSource.GetTickValue(X);

        /// <inheritdoc />
        public (double, double) GetTimeRange() => (GetMinTime(), GetMaxTime());

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick) => plotTimeSource.GetXTimeValue(Tick);
    }
}
