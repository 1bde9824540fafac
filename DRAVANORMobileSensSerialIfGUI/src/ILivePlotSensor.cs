using System;
using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A plot sensor that updates its data from received live sensor data
    /// </summary>
    public interface ILivePlotSensor : IPlotSensor
    {
        /// <summary>
        /// The tick sensor that supplies the time base for the live samples.
        /// </summary>
        IPlotTickSensor TickSensor { get; set; }

        /// <summary>
        /// Reads one block of live samples from the stream.
        /// </summary>
        void UpdateData(System.IO.BinaryReader reader);

        /// <summary>
        /// Same as the stream overload but parses from a raw buffer.
        /// </summary>
        void UpdateData(Span<byte> data);
    }
}
