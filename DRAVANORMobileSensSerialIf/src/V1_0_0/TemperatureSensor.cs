using System;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// Reports temperature in °C from a signed 16-bit raw value; it has no configuration.
    /// </summary>
    public class TemperatureSensor: ISensor
    {
        public const ushort SensorID = 3; // 0x0003

        public const string Name = "Temperature";

        /// <summary>
        /// Min Value from
        /// </summary>
        public double MinValue = -100;
        /// <summary>
        /// Max value from
        /// </summary>
        public double MaxValue = 100;

        public ushort ID { get; } = SensorID;
        string ISensor.Name => Name;

        /// <summary>
        /// Each reading occupies two bytes, matching the Int16 read in GetValue.
        /// </summary>
        public uint DataSize { get; } = 2;

        public static string AxisUnit => "°C";

        public bool IsConfigured => true;

        /// <summary>
        /// Any non-zero config size is rejected, since this sensor carries no configuration bytes.
        /// </summary>
        public void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            if (configSize != 0)
                throw new IOException("Invalid Config");
        }
        public void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            if (configSize != 0)
                throw new IOException("Invalid Config");
        }
        /// <summary>
        /// Static config must be empty for the same reason.
        /// </summary>
        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            if (data.Length != 0)
                throw new IOException("Invalid Config");
        }
        /// <summary>
        /// Calculates the temp value from raw. 
        /// </summary>
        /// <param name="rawVal">int16 value from sensor</param>
        private static double calculateTempVal(short rawVal)
        {
            // Raw value is hundredths of a degree, e.g. 2537 gives 25.37 °C and -150 gives -1.5
            // °C.
            return rawVal / 100.00;
        }

        /// <summary>
        /// Reads the temperature value from a binary reader.
        /// </summary>
        /// <param name="reader">The BinaryReader.</param>
        /// <returns>The temperature value.</returns>
        public double GetValue(BinaryReader reader)
        {
            short raw = reader.ReadInt16();

            return calculateTempVal(raw);
        }

        /// <summary>
        /// Gets the temperature value from a Span of bytes.
        /// </summary>
        /// <param name="data">The Span of bytes.</param>
        /// <returns>The temperature value.</returns>
        public double GetValue(Span<byte> data)
        {
            // Uses the host byte order and reads the first two bytes; a span shorter than two
            // bytes throws.
            short raw = BitConverter.ToInt16(data);
            return calculateTempVal(raw);
        }

        /// <summary>
        /// Reads the data from a binary reader.
        /// </summary>
        /// <param name="reader">The BinaryReader.</param>
        /// <returns>A byte array containing the data.</returns>
        public byte[] DataGet(BinaryReader reader)
        {
            return reader.ReadBytes((int)DataSize);
        }

        /// <summary>
        /// Gets the data from a Span of bytes.
        /// </summary>
        /// <param name="data">The Span of bytes.</param>
        /// <returns>A byte array containing the data.</returns>
        public byte[] DataGet(Span<byte> data)
        {
            // Throws if the span holds fewer than DataSize bytes.
            return data[..(int)DataSize].ToArray();
        }
    }
}
