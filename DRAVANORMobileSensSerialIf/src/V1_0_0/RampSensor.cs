using System;
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// Test sensor delivering a ramp of 16 bit unsigned values.
    /// </summary>
    public class RampSensor : ISensor
    {
        #region defined constants
        /// <summary>
        /// The unique sensor ID of the Simulator Mode.
        /// </summary>
        public const ushort SensorID = 0x8000;
        /// <summary>
        /// The unique sensor ID of the Simulator Mode.
        /// </summary>
        public ushort ID => SensorID;

        /// <summary>
        /// The display Name of the Simulator Mode.
        /// </summary>
        public const string Name = "Ramp";

        /// <summary>
        /// Exposes the constant through the interface member, which cannot be a const.
        /// </summary>
        string ISensor.Name => Name;

        /// <summary>
        /// One point is a single little-endian 16-bit count.
        /// </summary>
        public uint DataSize => 2;
        #endregion

        /// <summary>
        /// Returns the string used for the Unit annotation in the Graph at the yy-Axis.
        /// </summary>
        public static string AxisUnit => "";

        public RampConfig? Config { get; private set; }
        [MemberNotNullWhen(true, nameof(Config))]
        public bool IsConfigured => Config != null;

        /// <summary>
        /// Only the config is stored; this sensor has no scale factors to derive.
        /// </summary>
        public void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            Config = data.ParseRampConfig();
        }

        public void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            Config = reader.ReadRampConfig();
        }


        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            // A ramp sensor has no static config, so any bytes at all are rejected.
            if (data.Length != 0)
            {
                throw new IOException("Invalid Config");
            }
        }

        /// <summary>
        /// Returns the raw count without scaling; unlike the accelerometers, this is static and
        /// needs no config.
        /// </summary>
        public static ushort GetValue(BinaryReader reader)
        {
            return reader.ReadUInt16();
        }

        public static ushort GetValue(Span<byte> data)
        {
            // Reads the first two bytes of the span; the span must hold at least 2 bytes.
            return BitConverter.ToUInt16(data);
        }

        public byte[] DataGet(BinaryReader reader)
        {
            return reader.ReadBytes(2);
        }

        public byte[] DataGet(Span<byte> data)
        {
            return data.Slice(0, 2).ToArray();
        }
    }
}
