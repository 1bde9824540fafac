/*
 * Decodes the trigger sensor. Its settings arrive as a parsed config, through a reader, or as a
 * 16-byte static block, and each path copies five thresholds into private fields. Each 8-byte
 * sample holds two 32-bit integers, which GetValue turns into trigger and hold accelerations using
 * the linked acceleration sensor's factor and data rate. Acc has to be assigned before any
 * GetValue call. The trigger threshold time should be loaded first, because it sets how many
 * samples the hold value is divided by.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class TriggerStaticConfigExtensions
    {
        /// <summary>
        /// Needs at least 16 bytes, read as eight unsigned 16-bit words in BitConverter's byte
        /// order. The words at offsets 0, 2, 4, 10 and 12 are converted from milli-g to m/s², and
        /// those at 6, 8 and 14 pass through unchanged. A shorter span throws.
        /// </summary>
        public static TriggerStaticConfig GetPlotConfig(this ReadOnlySpan<byte> data)
        {
            return new TriggerStaticConfig( 
                ConfigExtensions.ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[..])),
                ConfigExtensions.ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[2..])),
                ConfigExtensions.ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[4..])),
                BitConverter.ToUInt16(       data[6..]),
                BitConverter.ToUInt16(       data[8..]),
                ConfigExtensions.ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[10..])),
                ConfigExtensions.ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[12..])),
                BitConverter.ToUInt16(       data[14..])
            );
        }
    }

    public class TrgSensor : ISensor
    {
        public const ushort SensorID = 2; // 0x0002
        public const string Name = "Trg";

        #region Properties
        public ushort ID { get; } = SensorID;
        string ISensor.Name => Name;

        /// <summary>
        /// Two Int32 values: trigger, then hold.
        /// </summary>
        public uint DataSize => 8;

        public static string AxisUnit => "m/s²";

        public TriggerConfig? Config { get; private set; }

        public TriggerStaticConfig? StaticConfig { get; private set; }

        /// <summary>
        /// Only ProcessConfig sets Config, so a sensor fed only a static config still reports
        /// false.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Config))]
        public bool IsConfigured => Config != null;
        /// <summary>
        /// Gets or sets the acceleration sensor (needed to get sampling rate and acceleration factor).
        /// </summary>
        public AccSensor? Acc { get; set; }
        #endregion Properties

        #region Private Fields
        /// <summary>
        /// These hold whatever the last ProcessConfig, ProcessStaticConfig or public setter wrote.
        /// Only the trigger threshold time is read back, by GetValue.
        /// </summary>
        private double alarmThresholdMpss;
        private double trgThresholdMpss;
        private double holdThresholdMpss;
        private double trgThresholdTimeMs;
        private double holdThresholdTimeMs;

        /// <summary>
        /// Upper bound on the sample count that the hold value is divided by.
        /// </summary>
        private const double maxNumSamplesToEvalTrg = 128;

        public void SetAlarmThresholdMpss(double value) { AlarmThresholdMpss = value; }
        public void SetTrgThresholdMpss(double value) { TrgThresholdMpss = value; }
        public void SetHoldThresholdMpss(double value) { HoldThresholdMpss = value; }
        public void SetTrgThresholdTimeMs(double value) { TrgThresholdTimeMs = value; }
        public void SetHoldThresholdTimeMs(double value) { HoldThresholdTimeMs = value; }

        private double AlarmThresholdMpss { get => alarmThresholdMpss; set => alarmThresholdMpss = value; }
        private double TrgThresholdMpss { get => trgThresholdMpss; set => trgThresholdMpss = value; }
        private double HoldThresholdMpss { get => holdThresholdMpss; set => holdThresholdMpss = value; }
        private double TrgThresholdTimeMs { get => trgThresholdTimeMs; set => trgThresholdTimeMs = value; }
        private double HoldThresholdTimeMs { get => holdThresholdTimeMs; set => holdThresholdTimeMs = value; }


        #endregion Private Fields


        public void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            Config = data.ParseTrgConfig();
            SetAlarmThresholdMpss(Config.AlarmThreshold_Mpss);
            SetTrgThresholdMpss(Config.TrgThreshold_Mpss);
            SetHoldThresholdMpss(Config.HoldThreshold_Mpss);
            SetTrgThresholdTimeMs(Config.TrgThresholdTime_Ms);
            SetHoldThresholdTimeMs(Config.HoldTime_Ms);
        }
        public void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            Config = reader.ReadTrgConfig();
            SetAlarmThresholdMpss(Config.AlarmThreshold_Mpss);
            SetTrgThresholdMpss(Config.TrgThreshold_Mpss);
            SetHoldThresholdMpss(Config.HoldThreshold_Mpss);
            SetTrgThresholdTimeMs(Config.TrgThresholdTime_Ms);
            SetHoldThresholdTimeMs(Config.HoldTime_Ms);
        }
        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            StaticConfig = data.GetPlotConfig();
            SetAlarmThresholdMpss(StaticConfig.AlarmThreshold_Mpss);
            SetTrgThresholdMpss(StaticConfig.TrgThreshold_Mpss);
            SetHoldThresholdMpss(StaticConfig.HoldThreshold_Mpss);
            SetTrgThresholdTimeMs(StaticConfig.TrgThresholdTime_Ms);
            SetHoldThresholdTimeMs(StaticConfig.HoldTime_Ms);
        }

        /// <summary>
        /// Converts a window in milliseconds and a rate in tenths of a hertz into a sample count;
        /// dividing by 10000 covers both ms to s and tenths to Hz. For example, 50 ms at 1000 Hz
        /// (10000) gives 50 samples, while 200 ms gives 200, which is capped to 128. The result is
        /// not rounded.
        /// </summary>
        public static double CalcNumSamples(double trgThresholdTime, double sampleFreq_10thHertz)
        {
            double numSamplesToEvalTrg = trgThresholdTime * sampleFreq_10thHertz / 10000.0;
            if (numSamplesToEvalTrg > maxNumSamplesToEvalTrg)
            {
                numSamplesToEvalTrg = maxNumSamplesToEvalTrg;
            }
            return numSamplesToEvalTrg;
        }

        [MemberNotNullWhen(true,nameof(Acc))]
        public (double Trg, double Hold)
        GetValue(BinaryReader reader)
        {
            // Both integers are read before the Acc check, so the reader has moved 8 bytes even
            // when the exception follows.
            int trgx = reader.ReadInt32();
            int holdx = reader.ReadInt32();
            if (Acc == null)
            {
                throw new Exception("Acc is not set");
            }

            double numSamples = CalcNumSamples(this.TrgThresholdTimeMs, Acc.DataRate_Freq10thHertz);
            var trg = trgx * Acc.AccFactor;
            // If the threshold time is 0, the sample count is 0 and this double division yields
            // infinity or NaN rather than throwing. Example: holdx 5000 over 50 samples with
            // factor 0.01 gives 1.0.
            var hold = (holdx / numSamples) * Acc.AccFactor;
            return (trg, hold);
        }

        public (double Trg, double Hold)
            GetValue(Span<byte> data)
        {
            // Reads offsets 0 and 4 in BitConverter's byte order; the span must hold at least 8
            // bytes.
            int trgx = BitConverter.ToInt32(data.ToArray(), 0);
            int holdx = BitConverter.ToInt32(data.ToArray(), 4);

            double numSamplesToEvalTrg = this.TrgThresholdTimeMs;

            if (Acc == null)
            {
                throw new Exception("Acc is not set");
            }
            // Uses the same formula and 128 cap as CalcNumSamples, written out inline.
            numSamplesToEvalTrg = (numSamplesToEvalTrg * Acc.DataRate_Freq10thHertz) / 10000.0;
            if (numSamplesToEvalTrg > maxNumSamplesToEvalTrg)
            {
                numSamplesToEvalTrg = maxNumSamplesToEvalTrg;
            }

            var trg = trgx * Acc.AccFactor;
            var hold = (holdx / numSamplesToEvalTrg) * Acc.AccFactor;
            return (trg, hold);
        }

        /// <summary>
        /// Reads the data from a binary reader.
        /// </summary>
        /// <param name="reader">The BinaryReader.</param>
        /// <returns>A byte array containing the data.</returns>
        public byte[] DataGet(BinaryReader reader)
        {
            // Returns fewer than 8 bytes if the stream ends early.
            return reader.ReadBytes((int)DataSize);
        }

        /// <summary>
        /// Gets the data from a Span of bytes.
        /// </summary>
        /// <param name="data">The Span of bytes.</param>
        /// <returns>A byte array containing the data.</returns>
        public byte[] DataGet(Span<byte> data)
        {
            return data[..(int)DataSize].ToArray();
        }
    }
}
