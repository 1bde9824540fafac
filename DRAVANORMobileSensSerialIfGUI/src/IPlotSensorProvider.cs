using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interface that provides an <see cref="IPlotSensor"/>
    /// </summary>
    public interface IPlotSensorProvider
    {
        /// <summary>
        /// Tries to return the <see cref="IPlotSensor"/> associated with the current plot
        /// </summary>
        /// <param name="sensor">The found <see cref="IPlotSensor"/> or null if there is no matching sensor</param>
        /// <typeparam name="T">The type of the <see cref="IPlotSensor"/> that is searched</typeparam>
        /// <returns>true if the <see cref="IPlotSensor"/> was found, otherwise false</returns>
        bool TryGetSensor<T>
        ([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out T sensor) where T : IPlotSensor;
        /// <summary>
        /// Returns the <see cref="IPlotSensor"/> associated with the current plot
        /// </summary>
        /// <typeparam name="T">The type of the <see cref="IPlotSensor"/> that is searched</typeparam>
        T GetSensor<T>() where T : IPlotSensor;
    }
}
