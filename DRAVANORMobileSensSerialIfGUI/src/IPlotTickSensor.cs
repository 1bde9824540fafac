using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A plot element for a tic sensor
    /// </summary>
    public interface IPlotTickSensor : IPlotSensor
    {
        /// <summary>
        /// The length of one tick in seconds
        /// </summary>
        double TickS { get; }
        /// <summary>
        /// The length of one tick in ticks
        /// </summary>
        uint TickTick { get; }
    }
}
