using DRAVANOR.Plot.GUI.oxy;
using System;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

/// <summary>
/// Implementiert einen Live Plot
/// </summary>
public class UnknownLiveSensor : UnknownPlotSensor, ILivePlotSensor
{
    public IPlotTickSensor TickSensor { get; set; }

    /// <summary>
    /// Konstruktor eines Sensor-Plot.
    /// </summary>
    /// <param name="timeSource">Zeitquelle, alle 20ms muss hier das Event ausgelöst werden.</param>
    /// <param name="sensor">MobileSens-Sensor</param>
    public UnknownLiveSensor(ITimeSource timeSource, UnknownSensor sensor) : base(timeSource, sensor)
    {
    }
    /// <summary>
    /// Aktualisiert die Sensordaten aus dem Stream, liest bis timestamp = 0
    /// </summary>
    /// <param name="reader">BinaryReader der Daten</param>
    public void UpdateData(BinaryReader reader)
    {
        // The reader is passed on unchanged, so its stream ends up wherever the sensor's DataGet
        // stops reading.
        Sensor.DataGet(reader);
    }

    /// <summary>
    /// Aktualisiert die Sensordaten aus dem memory, wird der bufferpointer = 0 gesetzt, dann wird bis Ende gelesen
    /// </summary>
    /// <param name="data"></param>
    public void UpdateData(Span<byte> data)
    {
        // A Span cannot be kept in a field, so the bytes have to be read within this call. Callers
        // may reuse the buffer once it returns.
        Sensor.DataGet(data);
    }
}
