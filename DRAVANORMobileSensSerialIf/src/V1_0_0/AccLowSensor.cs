using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public class AccLowSensor : AccSensor, ISensor
    {
        #region Sensor ID
        /// <summary>
        /// The unique sensor ID of that mode.
        /// </summary>
        public const ushort SensorID = 0x0001;

        /// <summary>
        /// The unique sensor ID of that mode.
        /// </summary>
        public override ushort ID => SensorID;

        public override string Name =>  "Acc Low";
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
            // Throws until a config has set the rate.
            get
            {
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
            // For example, a range of 16 g gives 32/4096 = 0.0078125 g per step.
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
            // For example, 16 g is 156.9064 m/s², which gives about 0.0766 m/s² per step.
            return accMaxMPSS * 2 / AccMaxVal;
        }

        /// <summary>
        /// Sets every scale-dependent field from one value; AccMax is filled in before the m/s²
        /// factor that depends on it.
        /// </summary>
        public void SetAccMaxG(double value)
        {
            AccMaxG = value;
            AccGFactor = CalcGFactor(AccMaxG);

            // setting m//s²
            AccMax = GToMpSS(value);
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
            // Any value other than 0 or 1 throws, and the flag keeps its previous value.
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
            // AccFactor stays 0 until a config is processed, so every reading is 0 before then.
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
        public AccLowConfig? Config { get; private set; }

        /// <summary>
        /// The static configuration of the sesnor
        /// </summary>
        public AccLowStaticConfig? StaticConfig { get; private set; }

        /// <summary>
        /// Parses the header configuration as is occurs in the record stream.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="configSize"></param>
        /// <param name="dataSize"></param>
        public override void ProcessConfig(ReadOnlySpan<byte> data, uint configSize, uint dataSize)
        {
            // The config is stored first, then the values derived from it; if the bandwidth value
            // is out of range, the data rate below is not set.
            Config = data.ParseAccLowConfig();

            SetAccMaxG(Config.Range.ToDouble());
            SetAccOversamplingLevel(Config.OversamplingRate.ToUint());
            // Throws ArgumentOutOfRangeException when the decoded value is neither 0 nor 1.
            SetAccFilter1Bandwidth(Config.Filt1BW.ToUint());

            dataRate_Freq10thHertz = Config.DataRate.AccLowDataRateToFreq10thHerz();
        }


        /// <summary>
        /// Parses the header configuration as is occurs in the record stream.
        /// </summary>
        public override void ProcessConfig(BinaryReader reader, uint configSize, uint dataSize)
        {
            // Same steps as the span overload, but read from the stream.
            Config = reader.ReadAccLowConfig();

            SetAccMaxG(Config.Range.ToDouble());
            SetAccOversamplingLevel(Config.OversamplingRate.ToUint());
            SetAccFilter1Bandwidth(Config.Filt1BW.ToUint());
            dataRate_Freq10thHertz = Config.DataRate.AccLowDataRateToFreq10thHerz();
        }

        public override byte[] DataGet(BinaryReader reader)
        {
            // One point is three axes of 2 bytes each.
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
            // Here the data rate is set before the bandwidth, so it is already stored even if the
            // bandwidth check throws.
            StaticConfig = data.GetPlotConfigLow();


            SetAccMaxG(StaticConfig.Range.ToDouble());
            SetDataRate_10thHertz(StaticConfig.DataRate.AccLowDataRateToFreq10thHerz());
            SetAccFilter1Bandwidth(StaticConfig.Filt1BW.ToUint());
            SetAccOversamplingLevel(StaticConfig.OversamplingRate.ToUint());
        }
        #endregion

        #region Process Data
        public override (double, double, double) GetValue(BinaryReader reader)
        {
            // The three reads happen in X, Y, Z order.
            return (AccCalcVal(reader.ReadInt12()),
                    AccCalcVal(reader.ReadInt12()),
                    AccCalcVal(reader.ReadInt12()));
        }

        public override (double, double, double) GetValue(Span<byte> data)
        {
            // Each axis is two little-endian bytes holding a signed 12-bit value.
            return (AccCalcVal(Signed12BitExtensions.ToInt12(data.Slice(0, 2))),
                    AccCalcVal(Signed12BitExtensions.ToInt12(data.Slice(2, 2))),
                    AccCalcVal(Signed12BitExtensions.ToInt12(data.Slice(4, 2))));
        }

        public override (double, double, double) GetValueG(Span<byte> data)
        {
            // The same decoding as GetValue, scaled to g instead of m/s².
            return (AccCalcValG(Signed12BitExtensions.ToInt12(data.Slice(0, 2))),
                    AccCalcValG(Signed12BitExtensions.ToInt12(data.Slice(2, 2))),
                    AccCalcValG(Signed12BitExtensions.ToInt12(data.Slice(4, 2))));
        }

        public override AccLowConfig GetConfig()
        {
            if (Config == null)
            {
                throw new IOException("Configuration is currently not set");
            }
            return Config;
        }

        #endregion

        public override double DefaultGravitationalOffsetMS2 => GFactor;   

        /// <summary>
        /// Uses StaticConfig when ProcessStaticConfig has run, otherwise the record-stream config.
        /// </summary>
        public override double DataRate => StaticConfig != null
            ? StaticConfig.DataRate.AccLowDataRateToDoubleFreq()
            : Config!.DataRate.AccLowDataRateToDoubleFreq();
    }
}
