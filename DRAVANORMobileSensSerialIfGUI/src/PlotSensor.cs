using OxyPlot.Series;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Plot sensor.
    /// </summary>
    public abstract class PlotSensor : PlotElement, IPlotSensor
    {
        /// <inheritdoc/>
        public abstract ISensor Sensor { get; }

        /// <inheritdoc />
        public PlotSensor(ITimeSource timeSource) : base(timeSource) { }
    }
}
