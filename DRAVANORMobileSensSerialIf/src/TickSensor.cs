using System;
using System.IO;
using System.Text.Json;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// Class to process a sensor 0x0000 which an 16bit uint the tick counter of the firmware.
    /// </summary>
    public class TickSensor : ISensor
    {
        /// <summary>
        /// The ID of the <c>Tick</c> sensor
        /// </summary>
        public const UInt16 SensorID = 0;

        /// <summary>
        /// The name of the <c>Tick</c> sensor
        /// </summary> 

        public const String Name = "Tick";
        /// <inheritdoc/>
        public UInt16 ID
        {
            get
            {
                return (SensorID);
            }
        }

        /// <inheritdoc/>
        String ISensor.Name => (Name);

        /// <inheritdoc/>
        public uint DataSize
        {
            get
            {
                // Two bytes per reading, matching the two bytes read by GetRawValue and DataGet.
                return (sizeof(UInt16));
            }
        }

        /// <inheritdoc/>
        public bool IsConfigured { get; private set; } = false;

        /// <inheritdoc/>
        public void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            // The tick sensor has no variable configuration, so any config marks it ready without
            // reading it.
            IsConfigured = (true);
        }
        /// <inheritdoc/>
        public void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            // The reader is not advanced here, so the caller must skip configSize bytes itself if
            // any were sent.
            IsConfigured = (true);
        }
        /// <inheritdoc/>
        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            // A static config is not expected for this sensor; any non-empty block is rejected.
            if (data.Length != 0)
            {
                throw (new IOException("Invalid Config"));
            }
        }

        /// <summary>
        /// Returns the raw value of the <c>Tick</c> sensor
        /// </summary>
        /// <param name="reader">The input to read from</param>
        /// <returns>Raw sensor value (typical uint scale)</returns>
        /// <remarks>Later you might have to scale or calibrate it, e.g.:
        /// <c>actualValue &#x3D; rawValue / 1000.0</c></remarks>
        public static UInt16 GetRawValue(BinaryReader reader)
        {
            return (reader.ReadUInt16());
        }
        /// <summary>
        /// Returns the raw value of the <c>Tick</c> sensor
        /// </summary>
        /// <param name="data">The input array start to read from</param>
        /// <returns>Raw sensor value (typical uint scale)</returns>
        /// <remarks>Later you might have to scale or calibrate it, e.g.:
        /// <c>actualValue &#x3D; rawValue / 1000.0</c></remarks>
        public static UInt16 GetRawValue(Span<byte> data)
        {
            // BitConverter uses the host byte order, so this matches the BinaryReader overload,
            // which always reads little-endian, only on little-endian machines.
            return (BitConverter.ToUInt16(data));
        }
        /// <summary>
        /// Returns the value of the <c>Tick</c> sensor
        /// </summary>
        /// <param name="reader">The input to read from</param>
        /// <returns>Sensor value</returns>
        public static double GetValue(BinaryReader reader)
        {
            // The raw tick is divided by 1000 to give seconds, so 1500 ticks become 1.5 and the
            // largest tick, 65535, becomes 65.535.
            return (GetRawValue(reader) / 1000.0);
        }
        /// <summary>
        /// Returns the value of the <c>Tick</c> sensor
        /// </summary>
        /// <param name="data">The input array start to read from</param>
        /// <returns>Sensor value</returns>
        public static double GetValue(Span<byte> data)
        {
            return GetRawValue(data) / 1000.0;
        }
        /// <inheritdoc/>
        public byte[] DataGet(BinaryReader reader)
        {
            // ReadBytes returns fewer than two bytes at end of stream instead of throwing.
            return (reader.ReadBytes(2));
        }
        /// <inheritdoc/>
        public byte[] DataGet(Span<byte> data)
        {
            // Copies exactly the two tick bytes; a span shorter than two bytes throws rather than
            // returning fewer.
            return (data[0..2].ToArray());
        }
    }

}
