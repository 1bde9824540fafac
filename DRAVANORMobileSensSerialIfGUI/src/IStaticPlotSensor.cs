using System;
using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A plot element that resuests static data for display
    /// </summary>
    public interface IStaticPlotSensor : IPlotSensor
    {
        /// <summary>
        /// Process the received data
        /// </summary>
        /// <param name="data">The received data</param>
        void ProcessStaticConfig(ReadOnlySpan<byte> data);

        /// <summary>
        /// Has the sensor received some data
        /// </summary>
        bool HasData { get; }
    }
}
