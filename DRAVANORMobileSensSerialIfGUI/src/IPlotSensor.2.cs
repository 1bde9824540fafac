using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A <see cref="ISensor"/> as sensor that can be represented by a plot
    /// </summary>
    public interface IPlotSensor : IPlotElement
    {
        /// <summary>
        /// The sensor whose data this plot element shows.
        /// </summary>
        ISensor Sensor { get; }
    }
}
