/*
 * Models a device configuration as an abstract root whose parts are plain property bags. There is
 * one accelerometer part per variant, plus ramp, trigger, record, device and long-term-log parts.
 * Each part clones itself. Parts made only of value-type properties use a plain MemberwiseClone.
 * The two parts that hold byte arrays also replace the copied array reference, so a clone does not
 * keep pointing at the original's array.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// A device configuration (the block of <see cref="ConfigExtensions.ReadConfig"/>): the header
    /// picks the accelerometer variant (<see cref="ConfigLow"/> "CONF", <see cref="ConfigHigh"/>
    /// "CFHI") and, by its version, whether the long-term-log block follows.
    /// </summary>
    public abstract class Configuration : ICloneable<Configuration>
    {
        /// <summary>Header version of a block with the long-term-log part.</summary>
        public static readonly Version Version = new(1, 1, 0);

        /// <summary>Header version of a block without the long-term-log part.</summary>
        public static readonly Version VersionWithoutLtl = new(1, 0, 0);

        public abstract Header Header { get; set; }
        public abstract string Name { get; set; }
        public abstract RampConfig Ramp { get; set; }
        public abstract AccConfig Acc { get; set; }
        public abstract RecordConfig Record { get; set; }
        public abstract TriggerConfig Trigger { get; set; }
        public abstract DeviceConfig Device { get; set; }
        public abstract LTLConfig LTL { get; set; }
        public abstract bool IncLtl { get; set; }

        /// <summary>
        /// How deep a copy goes is decided by each subclass.
        /// </summary>
        public abstract Configuration Clone();
    }

    /// <summary>
    /// The accelerometer part of a configuration.
    /// </summary>
    public abstract class AccConfig
    {
    }

    /// <summary>
    /// Low-g accelerometer (BMA400); the enum values are the bytes of the block.
    /// </summary>
    public class AccLowConfig : AccConfig, ICloneable<AccLowConfig>
    {
        /// <summary>
        /// Each step doubles the range: byte 0x00 is ±2 g, and byte 0x03 is ±16 g.
        /// </summary>
        public enum eRange : byte
        {
            Range_2G = 0x00,
            Range_4G = 0x01,
            Range_8G = 0x02,
            Range_16G = 0x03,
        }

        public enum eDataRate : byte
        {
            /// <summary>
            /// The values start at 0x05, not 0. Each step doubles the rate, so 0x05 is 12.5 Hz,
            /// 0x08 is 100 Hz and 0x0B is 800 Hz. Bytes below 0x05 cast to an unnamed value.
            /// </summary>
            DataRate_12_5HZ = 0x05,
            DataRate_25HZ = 0x06,
            DataRate_50HZ = 0x07,
            DataRate_100HZ = 0x08,
            DataRate_200HZ = 0x09,
            DataRate_400HZ = 0x0A,
            DataRate_800HZ = 0x0B,
        }

        /// <summary>Written as 1 (Low) and 0 (High), see <see cref="ConfigExtensions.AccLowFilt1BWToByte"/>.</summary>
        public enum eFilt1BW : byte
        {
            High = 0x00,
            Low = 0x01,
        }

        public enum eOversamplingRate : byte
        {
            OSR_0 = 0x00,
            OSR_1 = 0x01,
            OSR_2 = 0x02,
            OSR_3 = 0x03,
        }

        public enum eNumOfPoints : byte
        {
            /// <summary>
            /// The point count is 32 shifted left by the value: 0x04 gives 32 &lt;&lt; 4 = 512.
            /// </summary>
            NumOfPoints_32 = 0x00,
            NumOfPoints_64 = 0x01,
            NumOfPoints_128 = 0x02,
            NumOfPoints_256 = 0x03,
            NumOfPoints_512 = 0x04,
        }

        /// <summary>
        /// A new instance starts at ±2 g, 100 Hz, the Low filter setting, OSR_0 and 32 points.
        /// Threshold_Mpss starts at 0 and FixDataRate at false.
        /// </summary>
        public eRange Range { get; set; } = eRange.Range_2G;
        public eDataRate DataRate { get; set; } = eDataRate.DataRate_100HZ;
        public eFilt1BW Filt1BW { get; set; } = eFilt1BW.Low;
        public eOversamplingRate OversamplingRate { get; set; } = eOversamplingRate.OSR_0;
        public double Threshold_Mpss { get; set; }
        public eNumOfPoints NumOfPoints { get; set; } = eNumOfPoints.NumOfPoints_32;
        public bool FixDataRate { get; set; }

        /// <summary>
        /// Every property is an enum, a double or a bool, so a memberwise copy already shares
        /// nothing with the original.
        /// </summary>
        public AccLowConfig Clone() => (AccLowConfig)MemberwiseClone();
    }

    /// <summary>
    /// High-g accelerometer (ADXL372); the enum values are the bytes of the block.
    /// </summary>
    public class AccHighConfig : AccConfig, ICloneable<AccHighConfig>
    {
        /// <summary>Bit positions in <see cref="Flags"/>.</summary>
        public enum eFlags : byte
        {
            /// <summary>
            /// These are bit numbers, not masks. EnLowPass = 2 stands for mask 1 &lt;&lt; 2 = 0x04
            /// within Flags[0].
            /// </summary>
            LowNoise = 0,
            EnHighPass = 1,
            EnLowPass = 2,
            EnFilterSettle = 3,
        }

        public enum eDataRate : byte
        {
            /// <summary>
            /// The rate is 400 Hz shifted left by the value: 0x04 gives 400 &lt;&lt; 4 = 6400 Hz.
            /// </summary>
            DataRate_400HZ = 0x00,
            DataRate_800HZ = 0x01,
            DataRate_1600HZ = 0x02,
            DataRate_3200HZ = 0x03,
            DataRate_6400HZ = 0x04,
        }

        public enum eLowPassBandwidth : byte
        {
            /// <summary>
            /// The bandwidth is 200 Hz shifted left by the value: 0x04 gives 200 &lt;&lt; 4 = 3200
            /// Hz.
            /// </summary>
            LowPassBandwidth_200HZ = 0x00,
            LowPassBandwidth_400HZ = 0x01,
            LowPassBandwidth_800HZ = 0x02,
            LowPassBandwidth_1600HZ = 0x03,
            LowPassBandwidth_3200HZ = 0x04,
        }

        public enum eHighPassFilterCorner : byte
        {
            HighPassFilter_Corner_0 = 0x00,
            HighPassFilter_Corner_1 = 0x01,
            HighPassFilter_Corner_2 = 0x02,
            HighPassFilter_Corner_3 = 0x03,
        }

        /// <summary>One byte of flags (<see cref="eFlags"/>).</summary>
        public byte[] Flags { get; set; } = new byte[1];
        public eDataRate DataRate { get; set; } = eDataRate.DataRate_400HZ;
        public eLowPassBandwidth FreqLowPass { get; set; } = eLowPassBandwidth.LowPassBandwidth_200HZ;
        public eHighPassFilterCorner FreqHighPass { get; set; } = eHighPassFilterCorner.HighPassFilter_Corner_0;
        public double ActThreshold_Mpss { get; set; }
        public ushort ActTime_Ms { get; set; }

        public AccHighConfig Clone()
        {
            // MemberwiseClone leaves clone.Flags referring to the same array as this instance. The
            // next line replaces that reference with the result of CloneDeep.
            AccHighConfig clone = (AccHighConfig)MemberwiseClone();
            clone.Flags = Flags.CloneDeep();
            return clone;
        }
    }

    /// <summary>
    /// All properties are value types, so MemberwiseClone is the whole copy. The same holds for
    /// TriggerConfig, DeviceConfig and LTLConfig.
    /// </summary>
    public class RampConfig : ICloneable<RampConfig>
    {
        public uint TickMS { get; set; }
        public ushort IncVal { get; set; }
        public ushort MaxVal { get; set; }

        public RampConfig Clone() => (RampConfig)MemberwiseClone();
    }

    public class TriggerConfig : ICloneable<TriggerConfig>
    {
        public double AlarmThreshold_Mpss { get; set; }
        public double TrgThreshold_Mpss { get; set; }
        public double HoldThreshold_Mpss { get; set; }
        public ushort TrgThresholdTime_Ms { get; set; }
        public ushort HoldTime_Ms { get; set; }
        public double Lvl1_Mpss { get; set; }
        public double Lvl2_Mpss { get; set; }
        public ushort Lvl2Window_Ms { get; set; }

        public TriggerConfig Clone() => (TriggerConfig)MemberwiseClone();
    }

    public class RecordConfig : ICloneable<RecordConfig>
    {
        public ushort Freq_10thHz { get; set; }
        public ushort NumEntries { get; set; }
        /// <summary>Two bytes; bit 1 acceleration, bit 2 ramp, bit 3 trigger.</summary>
        public byte[] SensorFlags { get; set; } = new byte[2];

        public RecordConfig Clone()
        {
            // As in AccHighConfig.Clone, the copied SensorFlags reference is replaced on the next
            // line. Without that step, clone and original would share one array.
            RecordConfig clone = (RecordConfig)MemberwiseClone();
            clone.SensorFlags = SensorFlags.CloneDeep();
            return clone;
        }
    }

    public class DeviceConfig : ICloneable<DeviceConfig>
    {
        public ushort GainCorr { get; set; }
        public ushort OffsetCorr { get; set; }

        public DeviceConfig Clone() => (DeviceConfig)MemberwiseClone();
    }

    /// <summary>
    /// Long-term-log part; time stamps are Y2K seconds.
    /// </summary>
    public class LTLConfig : ICloneable<LTLConfig>
    {
        public uint StartTimeStamp { get; set; }
        public uint StopTimeStamp { get; set; }
        public double AlarmTempMaxDegCelcius { get; set; }
        public double AlarmTempMinDegCelcius { get; set; }
        public double DeltaTempDegCelcius { get; set; }
        public uint AlarmMaxSampleTimeSec { get; set; }
        public uint AlarmMinSampleTimeSec { get; set; }
        public uint SampleTimeSec { get; set; }
        public ushort PollingTimeSec { get; set; }
        public bool EnableLtl { get; set; }
        public bool UseStartTimestamp { get; set; }
        public bool UseStopTimestamp { get; set; }

        /// <summary>
        /// Every property is a number or a bool, so the memberwise copy is complete.
        /// </summary>
        public LTLConfig Clone() => (LTLConfig)MemberwiseClone();
    }
}
