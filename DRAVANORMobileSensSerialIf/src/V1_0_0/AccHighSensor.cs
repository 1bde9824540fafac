using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public class AccHighSensor : AccSensor, ISensor
    {
        #region Sensor ID
        /// <summary>
        /// The unique sensor ID of that mode.
        /// </summary>
        public const ushort SensorID = 0x0011;

        /// <summary>
        /// The unique sensor ID of that mode.
        /// </summary>
        public override ushort ID => SensorID;

        public override string Name => "Acc High";
        #endregion

        #region Data Processing
        /// <summary>
        /// The maximum possible output value in bits.
        /// </summary>
        public const double AccMaxVal = 4096;

        private double accMax;
        /// <summary>
        /// Used to cut values exceeding the max and min value.
        /// </summary>
        public override double AccMax { get => accMax; protected set => accMax = value; }

        /// <summary>
        /// Used to cut values exceeding the max and min value.
        /// </summary>
        public override double AccMin => -AccMax;

        #region G calculation

        private double? dataRate_Freq10thHertz = null;

        public override double DataRate_Freq10thHertz
        {
            get
            {
                // Null until ProcessConfig or ProcessStaticConfig has run.
                if (dataRate_Freq10thHertz == null)
                {
                    throw new Exception("Not configured");
                }
                return dataRate_Freq10thHertz.Value;
            }
        }

        #endregion

        #endregion

        #region G
        /// <summary>
        /// Conversion factor from measure to m/S² 
        /// T-Nucleo board 
        /// </summary>
        public const double GFactor = 9.80665;
        #endregion

        #region Accelerometer Calibration
        /// <summary>
        /// The conversion factor from acceleration values according into m/s² (used for newer boards)
        /// </summary>
        public double AccGFactor;

        /// <summary>
        /// The oversampling level of the accelerometer.
        /// </summary>
        public uint AccOversamplingLevel;

        /// <summary>
        /// Whether the Filter 1 Bandwidth is set to the high frequency.
        /// </summary>
        public bool AccFilter1BandwidthHigh;

        /// <summary>
        /// Max g value in high operating mode.
        /// </summary>
        double accMaxG;
        /// <summary>
        /// Max g value in high operating mode 
        /// </summary>
        private double AccMaxG
        {
            get => accMaxG;
            set => accMaxG = value;
        }
        #endregion

        #region Static config



        /// <summary>
        /// Converts g to m/s²
        /// </summary>
        public static double GToMpSS(double val)
        {
            return val * GFactor;
        }

        /// <summary>
        /// Converts m/s² to g  
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double MpSSToG(double val)
        {
            return val / GFactor;
        }

        /// <summary>
        /// The factor to calculate g from the readed value. 
        /// </summary>
        /// <param name="accMaxG"> the maximum range of the accelerometer.</param>
        /// <returns></returns>
        public static double CalcGFactor(double accMaxG)
        {
            // A 12-bit range of 4096 steps covers the full span from -max to +max; with 200 g each
            // step is 400/4096 ≈ 0.0977 g.
            return accMaxG * 2 / AccMaxVal;
        }

        /// <summary>
        /// The factor to calculate m/S^2 rel. to gravity from g 
        /// </summary>
        public static double CalcMPSSFactorFromMaxG(double accMaxG)
        {
            return CalcMPSSFactor(GToMpSS(accMaxG));
        }

        /// <summary>
        /// Factors to directly calculate m/s² 
        /// </summary>
        public static double CalcMPSSFactor(double accMaxMPSS) // new boards
        {
            // Same scaling in m/s²: 200 g is 1961.33 m/s², which gives about 0.958 m/s² per step.
            return accMaxMPSS * 2 / AccMaxVal;
        }

        /// <summary>
        /// Keeps the g factor, AccMax and the m/s² factor consistent with one another; all three
        /// are derived from a single value.
        /// </summary>
        public void SetAccMaxG(double value)
        {
            AccMaxG = value;
            AccGFactor = CalcGFactor(AccMaxG);

            // setting m//s²
            AccMax = GToMpSS(value);
            // AccMax must be set before this line, because the factor is derived from it.
            AccFactor = CalcMPSSFactor(AccMax);
        }


        public void SetAccOversamplingLevel(uint level)
        {
            AccOversamplingLevel = level;
        }


        /// <summary>
        /// Sets the Filter 1 Bandwidth.
        /// </summary>
        /// <param name="filt1BW"> 0 Frequency = ODR/20, 1 Frequency = ODR/3 </param>
        public void SetAccFilter1Bandwidth(uint filt1BW)
        {
            // Only 0 and 1 are valid; any other value throws and leaves the flag as it was.
            switch (filt1BW)
            {
                case 0:
                    AccFilter1BandwidthHigh = false;
                    break;
                case 1:
                    AccFilter1BandwidthHigh = true;
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(filt1BW));
            }
        }



        public void SetDataRate_10thHertz(double value)
        {
            dataRate_Freq10thHertz = value;
        }

        public double AccCalcVal(int value)
        {
            // For example, a raw value of -2048 at ±200 g gives -1961.33 m/s², which equals
            // AccMin.
            return value * AccFactor;
        }

        public double AccCalcValG(int value)
        {
            return value * AccGFactor;
        }
        #endregion

        #region Headers

        /// <summary>
        /// Used to determine whether the configuration has been set.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Config))]
        public override bool IsConfigured => Config != null;

        /// <summary>
        /// The size of a data point in bytes.
        /// </summary>
        public override uint DataSize => 6;

        /// <summary>
        /// The current configuration of the sensor.
        /// </summary>
        public AccHighConfig? Config { get; private set; }

        /// <summary>
        /// The static configuration of the sesnor
        /// </summary>
        public AccHighStaticConfig? StaticConfig { get; private set; }

        /// <summary>
        /// Parses the header configuration as is occurs in the record stream.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="configSize"></param>
        /// <param name="dataSize"></param>
        public override void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            Config = data.ParseAccHighConfig();

            SetAccMaxG(200);
            dataRate_Freq10thHertz = Config.DataRate.AccHighDataRateToFreq10thHerz();
        }

        /// <summary>
        /// Parses the header configuration as is occurs in the record stream.
        /// </summary>
        public override void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            Config = reader.ReadAccHighConfig();

            SetAccMaxG(200);
            dataRate_Freq10thHertz = Config.DataRate.AccHighDataRateToFreq10thHerz();
        }

        public override byte[] DataGet(BinaryReader reader)
        {
            // 6 bytes make one point: three axes of 2 bytes each, X, Y then Z.
            return reader.ReadBytes(6);
        }
        public override byte[] DataGet(Span<byte> data)
        {
            return data.Slice(0, 6).ToArray();
        }

        /// <summary>
        /// Parses the static configuration as is occurs in the plot stream.
        /// </summary>
        public override void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            StaticConfig = data.GetPlotConfigHigh();

            SetAccMaxG(200);
            SetDataRate_10thHertz(ConfigExtensions.AccHighDataRateToFreq10thHerz(StaticConfig.DataRate));
        }
        #endregion

        public override (double, double, double) GetValue(BinaryReader reader)
        {
            // Tuple elements are evaluated left to right, so the reads come out in X, Y, Z order.
            return (AccCalcVal(reader.ReadInt12()),
                    AccCalcVal(reader.ReadInt12()),
                    AccCalcVal(reader.ReadInt12()));
        }

        public override (double, double, double) GetValue(Span<byte> data)
        {
            // The span must hold at least 6 bytes.
            return (AccCalcVal(Signed12BitExtensions.ToInt12(data.Slice(0, 2))),
                    AccCalcVal(Signed12BitExtensions.ToInt12(data.Slice(2, 2))),
                    AccCalcVal(Signed12BitExtensions.ToInt12(data.Slice(4, 2))));
        }

        public override (double, double, double) GetValueG(Span<byte> data)
        {
            return (AccCalcValG(Signed12BitExtensions.ToInt12(data.Slice(0, 2))),
                    AccCalcValG(Signed12BitExtensions.ToInt12(data.Slice(2, 2))),
                    AccCalcValG(Signed12BitExtensions.ToInt12(data.Slice(4, 2))));
        }

        public override AccHighConfig GetConfig()
        {
            if (Config == null)
            {
                throw new IOException("Configuration is currently not set");
            }
            return Config;
        }

        /// <summary>
        /// Gravity in m/s², as one standard g.
        /// </summary>
        public override double DefaultGravitationalOffsetMS2 => GFactor;   

        /// <summary>
        /// Uses StaticConfig when ProcessStaticConfig has run, otherwise the record-stream config.
        /// </summary>
        public override double DataRate => StaticConfig != null
            ? StaticConfig.DataRate.AccHighDataRateToDoubleFreq()
            : Config!.DataRate.AccHighDataRateToDoubleFreq();
    }
}
