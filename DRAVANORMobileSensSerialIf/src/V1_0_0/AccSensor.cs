using System;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class AccStaticConfigExtensions
    {
        /// <summary>
        /// Byte 0 is passed through raw, bytes 1 and 2 are decoded, and the last argument is always
        /// 0; the span must hold at least 3 bytes.
        /// </summary>
        public static AccHighStaticConfig GetPlotConfigHigh(this ReadOnlySpan<byte> data)
        {
            return new AccHighStaticConfig(data[0], data[1].ToAccHighDataRate(), data[2].ToAccHighFreqLowPass(), 0);
        }

        public static AccLowStaticConfig GetPlotConfigLow(this ReadOnlySpan<byte> data)
        { 
            // The low sensor's plot config needs at least 4 bytes: range, data rate, filter 1
            // bandwidth and oversampling.
            return new AccLowStaticConfig(data[0].ToAccLowDataRange(), data[1].ToAccLowDataRate(), data[2].ToAccLowFilt1BW(), data[3].ToAccLowOversamplingRate());
        }
    }

    /// <summary>
    /// Base for the accelerometer modes; each one decodes 3 axes of packed 12-bit samples into m/s²
    /// or g.
    /// </summary>
    public abstract class AccSensor : ISensor
    {
        #region Unit Graph
        /// <summary>
        /// Returns the string used for the Unit annotation in the Graph at the yy-Axis.
        /// </summary>
        public static string Unit => "m/s²";


        #endregion

        #region Data Processing
        /// <summary>
        /// Used to cut values exceeding the max and min value.
        /// </summary>
        public abstract double AccMax { get; protected set; }

        /// <summary>
        /// Used to cut values exceeding the max and min value.
        /// </summary>
        public abstract double AccMin { get; }

        /// <summary>
        /// The factor used in the non G calculation to convert value received to actual values.
        /// </summary>
        public double AccFactor { get; protected set; }

        /// <summary>
        /// Only defined once a config has been processed; the subclasses throw before that.
        /// </summary>
        public abstract double DataRate_Freq10thHertz { get; }

        #endregion

        #region Configure

        /// <summary>
        /// Returns one raw data point without decoding it.
        /// </summary>
        public abstract byte[] DataGet(BinaryReader reader);
        public abstract byte[] DataGet(Span<byte> data);


        public abstract double DataRate { get; }

        /// <summary>
        /// Gravity in m/s², which callers can subtract from the readings.
        /// </summary>
        public abstract double DefaultGravitationalOffsetMS2 { get; }

        #endregion

        #region ISensor Implementierung
        public abstract ushort ID { get; }

        public abstract string Name { get; }

        public abstract bool IsConfigured { get; }

        public abstract uint DataSize { get; }

        public abstract void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize);

        public abstract void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize);

        public abstract void ProcessStaticConfig(ReadOnlySpan<byte> data);

        #endregion

        /// <summary>
        /// Reads a data point of the associated streaming mode using two bytes for each axis.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public abstract (double, double, double) GetValue(BinaryReader reader);

        /// <summary>
        /// Reads a data point of the associated streaming mode using two bytes for each axis.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract (double, double, double) GetValue(Span<byte> data);

        /// <summary>
        /// Converts the data to classic g
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract (double, double, double) GetValueG(Span<byte> data);

        /// <summary>
        /// Throws while the sensor is unconfigured.
        /// </summary>
        public abstract AccConfig GetConfig();
    }
}
