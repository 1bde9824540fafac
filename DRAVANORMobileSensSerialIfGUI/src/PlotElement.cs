using System.Collections.Generic;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Base class of <see cref="IStaticPlotSensor"/>, <see cref="ITruePlotSensor"/>,
    /// <see cref="ITrackerPlotSensor"/> and <see cref="IMicArrayPlotSensor"/>.
    /// Provides basic functionalities.
    /// </summary>
    public abstract class PlotElement : IPlotElement
    {
        /// <summary>
        /// Time Source of this plot element.
        /// </summary>
        public readonly ITimeSource TimeSource;

        /// <inheritdoc/>
        public abstract IEnumerable<Series> Series { get; }

        /// <inheritdoc/>
        public abstract void Add(TimePlotViewModel plotVM);

        /// <inheritdoc/>
        public abstract void Clear(TimePlotViewModel plotVM);

        /// <inheritdoc/>
        public abstract void Remove(TimePlotViewModel plotVM);

        /// <inheritdoc/>
        public virtual void SettingsUpdated(){}

        /// <summary>
        /// Initializes a new instance of the PlotElement class.
        /// </summary>
        public PlotElement(ITimeSource timeSource)
        {
            // The time source is fixed at construction and shared with all data buffers of derived
            // elements.
            TimeSource = timeSource;
        }
    }
}
