using System;
using System.IO;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// Class to process a not known sensor
    /// </summary>
    public class UnknownSensor : ISensor
    {
        /// <inheritdoc/>
        public UInt16 ID { get; private init; }

        /// <inheritdoc/>
        public String Name
        {
            get
            {
                // The unknown sensor is named after its ID in four hex digits, so ID 18 gives
                // "[0x0012]".
                return ($"[0x{ID:X4}]");
            }
        }

        /// <summary>
        /// The size of the sensor data
        /// </summary>
        public UInt32 DataSize { get; private set; } = 0;

        /// <summary>
        /// Config blob
        /// </summary>
        public byte[] Config { get; private set; } = null;

        /// <summary>
        /// Create a unknown sensor with an sensor ID
        /// </summary>
        /// <param name="id">Sensor id to be instantiated</param>
        public UnknownSensor(UInt16 id)
        {
            ID = id;
        }

        /// <inheritdoc/>
        public bool IsConfigured
        {
            get
            {
                // Only a processed config counts as configured, even an empty one.
                return (Config != null);
            }
        }

        /// <inheritdoc/>
        public void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            /* Keep a copy of the config blob */
            Config = data.ToArray();
            DataSize = (dataSize);
        }
        /// <inheritdoc/>
        public void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            /* Keep a copy of the config blob */
            Config = reader.ReadBytes((int)configSize);
            // The config bytes are kept unparsed so they can be shown or passed on; DataSize then
            // sizes every later reading.
            DataSize = (dataSize);
        }
        /// <inheritdoc/>
        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            if (data.Length != 0)
            {
                throw (new IOException("Invalid Config"));
            }
        }
        /// <inheritdoc/>
        public byte[] DataGet(BinaryReader reader)
        {
            // The cast turns a DataSize above int.MaxValue negative, which makes ReadBytes throw.
            return (reader.ReadBytes((int)DataSize));
        }
        /// <inheritdoc/>
        public byte[] DataGet(Span<byte> data)
        {
            // Slicing throws when the span holds fewer than DataSize bytes; with DataSize still
            // zero an empty array is returned.
            return (data[0..(int)DataSize].ToArray());
        }
    }
}
