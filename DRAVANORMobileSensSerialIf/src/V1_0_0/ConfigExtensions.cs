/*
 * Converts between the raw byte layout of a sensor configuration and typed configuration objects,
 * together with the enum and unit conversions that layout needs. ReadConfig reads a header and
 * picks the low or high accelerometer variant from the header's magic value. It then reads a
 * zero-terminated name (limit 64), followed by the ramp, accelerometer, record, trigger and device
 * blocks, and finally an LTL block when the header version allows it; the Write overloads emit the
 * same blocks in the same order. Enum fields travel as single bytes checked by explicit switches
 * that throw ArgumentOutOfRangeException on unknown values, and accelerations travel as milli-g or
 * tenth-of-g integers but are held as m/s². Padded variants write or skip zero bytes after a block
 * so that readers and writers stay aligned, and span-based Parse methods decode single blocks from
 * fixed offsets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class ConfigExtensions
    {
        #region Config related constants

        /// <summary>
        /// Byte count consumed by ReadAccLowConfig and produced by Write(AccLowConfig): range, data
        /// rate, filter, oversampling, threshold, point count and the fixed-rate flag, one byte
        /// each; with the one padding byte the block occupies 8 bytes.
        /// </summary>
        public const uint AccLowConfigSize = 7;
        public const uint AccLowConfigPaddingSize = 1;

        /// <summary>
        /// AccHigh block is Flags(1) + rate(1) + low pass(1) + high pass(1) + threshold(2) +
        /// time(2) = 8 bytes, so no padding is added or skipped.
        /// </summary>
        public const uint AccHighConfigSize = 8;
        public const uint AccHighConfigPaddingSize = 0;

        /// <summary>
        /// TickMS(4) + IncVal(2) + MaxVal(2), matching ReadRampConfig and ParseRampConfig.
        /// </summary>
        public const uint RampConfigSize = 8;

        public const float rawValueMax = 4096f;
        public const float UBattMax_mV = 2.0f;

        /// <summary>
        /// Equals 2^-10, so UBattRawToV turns a raw value of 1024 into 1.0 and 2048 into 2.0.
        /// </summary>
        public const float UBattFactor = 0.0009765625f;

        /// <summary>
        /// DeviceConfig carries two ushorts (4 bytes); these 2 zero bytes bring the stored block to
        /// 6 bytes.
        /// </summary>
        public const uint DeviceConfigPaddingSize = 2;

        /// <summary>
        /// ReadLTLConfig consumes 25 bytes (two uints, seven 16-bit values, three booleans); 3
        /// padding bytes bring the block to 28.
        /// </summary>
        public const uint LTLConfigPaddingSize = 3;

        /// <summary>
        /// Eight 16-bit fields of the trigger block, as laid out in ReadTrgConfig and
        /// ParseTrgConfig.
        /// </summary>
        public const uint TrgConfigSize = 16;

        #region AccLowConfigExtensionMethods

        #region AccLowDataRange

        /// <summary>
        /// Compares the byte against each enum member's numeric value instead of casting, so a byte
        /// with no matching member throws ArgumentOutOfRangeException rather than yielding an
        /// undefined enum value.
        /// </summary>
        public static AccLowConfig.eRange ToAccLowDataRange(this byte data)
        {
            return data switch
            {
                (byte)AccLowConfig.eRange.Range_2G => AccLowConfig.eRange.Range_2G,
                (byte)AccLowConfig.eRange.Range_4G => AccLowConfig.eRange.Range_4G,
                (byte)AccLowConfig.eRange.Range_8G => AccLowConfig.eRange.Range_8G,
                (byte)AccLowConfig.eRange.Range_16G => AccLowConfig.eRange.Range_16G,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Inverse of ToAccLowDataRange; an enum value outside the four named members, such as one
        /// produced by an integer cast, throws instead of being written.
        /// </summary>
        public static byte AccLowDataRangeToByte(AccLowConfig.eRange data)
        {
            return data switch
            {
                AccLowConfig.eRange.Range_2G => (byte)AccLowConfig.eRange.Range_2G,
                AccLowConfig.eRange.Range_4G => (byte)AccLowConfig.eRange.Range_4G,
                AccLowConfig.eRange.Range_8G => (byte)AccLowConfig.eRange.Range_8G,
                AccLowConfig.eRange.Range_16G => (byte)AccLowConfig.eRange.Range_16G,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Display label for the range; undefined values throw just as in the byte conversions.
        /// </summary>
        public static string AccLowDataRangeToString(this AccLowConfig.eRange data)
        {
            return data switch
            {
                AccLowConfig.eRange.Range_2G => "2 G",
                AccLowConfig.eRange.Range_4G => "4 G",
                AccLowConfig.eRange.Range_8G => "8 G",
                AccLowConfig.eRange.Range_16G => "16 G",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Full-scale range as a plain number of g, e.g. Range_8G gives 8.0.
        /// </summary>
        public static double ToDouble(this AccLowConfig.eRange range)
        {
            return range switch
            {
                AccLowConfig.eRange.Range_2G => 2,
                AccLowConfig.eRange.Range_4G => 4,
                AccLowConfig.eRange.Range_8G => 8,
                AccLowConfig.eRange.Range_16G => 16,
                _ => throw new ArgumentOutOfRangeException(nameof(range)),
            };
        }

        #endregion

        #region AccLowDataRate

        /// <summary>
        /// Accepts only the seven defined rate codes; any other byte throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static AccLowConfig.eDataRate ToAccLowDataRate(this byte data)
        {
            return data switch
            {
                (byte)AccLowConfig.eDataRate.DataRate_12_5HZ => AccLowConfig.eDataRate.DataRate_12_5HZ,
                (byte)AccLowConfig.eDataRate.DataRate_25HZ => AccLowConfig.eDataRate.DataRate_25HZ,
                (byte)AccLowConfig.eDataRate.DataRate_50HZ => AccLowConfig.eDataRate.DataRate_50HZ,
                (byte)AccLowConfig.eDataRate.DataRate_100HZ => AccLowConfig.eDataRate.DataRate_100HZ,
                (byte)AccLowConfig.eDataRate.DataRate_200HZ => AccLowConfig.eDataRate.DataRate_200HZ,
                (byte)AccLowConfig.eDataRate.DataRate_400HZ => AccLowConfig.eDataRate.DataRate_400HZ,
                (byte)AccLowConfig.eDataRate.DataRate_800HZ => AccLowConfig.eDataRate.DataRate_800HZ,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Human-readable label; the 12.5 Hz entry keeps its fraction in the text.
        /// </summary>
        public static string AccLowDataRateToString(this AccLowConfig.eDataRate data)
        {
            return data switch
            {
                AccLowConfig.eDataRate.DataRate_12_5HZ => "12.5 Hz",
                AccLowConfig.eDataRate.DataRate_25HZ => "25 Hz",
                AccLowConfig.eDataRate.DataRate_50HZ => "50 Hz",
                AccLowConfig.eDataRate.DataRate_100HZ => "100 Hz",
                AccLowConfig.eDataRate.DataRate_200HZ => "200 Hz",
                AccLowConfig.eDataRate.DataRate_400HZ => "400 Hz",
                AccLowConfig.eDataRate.DataRate_800HZ => "800 Hz",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Byte written for the rate is the enum's own numeric value, after checking that the value
        /// is one of the seven defined members.
        /// </summary>
        public static byte AccLowDataRateToByte(AccLowConfig.eDataRate data)
        {
            return data switch
            {
                AccLowConfig.eDataRate.DataRate_12_5HZ => (byte)AccLowConfig.eDataRate.DataRate_12_5HZ,
                AccLowConfig.eDataRate.DataRate_25HZ => (byte)AccLowConfig.eDataRate.DataRate_25HZ,
                AccLowConfig.eDataRate.DataRate_50HZ => (byte)AccLowConfig.eDataRate.DataRate_50HZ,
                AccLowConfig.eDataRate.DataRate_100HZ => (byte)AccLowConfig.eDataRate.DataRate_100HZ,
                AccLowConfig.eDataRate.DataRate_200HZ => (byte)AccLowConfig.eDataRate.DataRate_200HZ,
                AccLowConfig.eDataRate.DataRate_400HZ => (byte)AccLowConfig.eDataRate.DataRate_400HZ,
                AccLowConfig.eDataRate.DataRate_800HZ => (byte)AccLowConfig.eDataRate.DataRate_800HZ,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Tenths of a hertz keep 12.5 Hz exact as the integer 125; RecordConfig.Freq_10thHz and
        /// GetTickFactor use this same unit.
        /// </summary>
        public static uint AccLowDataRateToFreq10thHerz(this AccLowConfig.eDataRate rate)
        {
            return rate switch
            {
                AccLowConfig.eDataRate.DataRate_12_5HZ => 125, // 12.5 HZ
                AccLowConfig.eDataRate.DataRate_25HZ => 250, // 25 HZ
                AccLowConfig.eDataRate.DataRate_50HZ => 500, // 50 HZ
                AccLowConfig.eDataRate.DataRate_100HZ => 1000, // 100 HZ
                AccLowConfig.eDataRate.DataRate_200HZ => 2000, // 200 HZ
                AccLowConfig.eDataRate.DataRate_400HZ => 4000, // 400 HZ
                AccLowConfig.eDataRate.DataRate_800HZ => 8000, // 800 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Whole hertz only, so the 12.5 Hz entry yields 12.
        /// </summary>
        public static uint AccLowDataRateToFreqUInt(this AccLowConfig.eDataRate rate)
        {
            return rate switch
            {
                AccLowConfig.eDataRate.DataRate_12_5HZ => 12, // 12.5 HZ
                AccLowConfig.eDataRate.DataRate_25HZ => 25, // 25 HZ
                AccLowConfig.eDataRate.DataRate_50HZ => 50, // 50 HZ
                AccLowConfig.eDataRate.DataRate_100HZ => 100, // 100 HZ
                AccLowConfig.eDataRate.DataRate_200HZ => 200, // 200 HZ
                AccLowConfig.eDataRate.DataRate_400HZ => 400, // 400 HZ
                AccLowConfig.eDataRate.DataRate_800HZ => 800, // 800 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Returns a double but the same whole-hertz values as AccLowDataRateToFreqUInt, including
        /// 12 for the 12.5 Hz entry; AccLowDataRateToDoubleFreq returns 12.5 for that case.
        /// </summary>
        public static double AccLowDataRateToFreq(this AccLowConfig.eDataRate rate)
        {
            return rate switch
            {
                AccLowConfig.eDataRate.DataRate_12_5HZ => 12, // 12.5 HZ
                AccLowConfig.eDataRate.DataRate_25HZ => 25, // 25 HZ
                AccLowConfig.eDataRate.DataRate_50HZ => 50, // 50 HZ
                AccLowConfig.eDataRate.DataRate_100HZ => 100, // 100 HZ
                AccLowConfig.eDataRate.DataRate_200HZ => 200, // 200 HZ
                AccLowConfig.eDataRate.DataRate_400HZ => 400, // 400 HZ
                AccLowConfig.eDataRate.DataRate_800HZ => 800, // 800 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Returns the sample period in seconds (the reciprocal of the data rate) by switching on
        /// the runtime type of the configuration, e.g. a low config at 12.5 Hz gives 1 / 12.5 =
        /// 0.08 s.
        /// </summary>
        public static double GetAccDataRateInUnitOfTinS(this AccConfig config)
        {
            switch (config)
            {
                // High-rate periods: 400 Hz → 2.5 ms down to 6400 Hz → 156.25 µs, each entry being
                // 1 / rate.
                case AccHighConfig highConfig:
                    return highConfig.DataRate switch
                    {
                        AccHighConfig.eDataRate.DataRate_400HZ => 2.5E-3, // 400.00 HZ
                        AccHighConfig.eDataRate.DataRate_800HZ => 1.25E-3, // 800.00 HZ
                        AccHighConfig.eDataRate.DataRate_1600HZ => 6.25E-4, // 1600.00 HZ
                        AccHighConfig.eDataRate.DataRate_3200HZ => 3.125E-4, // 3200.00 HZ
                        AccHighConfig.eDataRate.DataRate_6400HZ => 1.5625E-4, // 6400.00 HZ
                        _ => throw new ArgumentOutOfRangeException(nameof(highConfig)),
                    };
                // Low-rate periods run from 0.08 s at 12.5 Hz to 1.25 ms at 800 Hz.
                case AccLowConfig lowConfig:
                    return lowConfig.DataRate switch
                    {
                        AccLowConfig.eDataRate.DataRate_12_5HZ => 8E-2, // 12.5    HZ
                        AccLowConfig.eDataRate.DataRate_25HZ => 4E-2, // 25.00   HZ
                        AccLowConfig.eDataRate.DataRate_50HZ => 2E-2, // 50.00   HZ
                        AccLowConfig.eDataRate.DataRate_100HZ => 1E-2, // 100.00  HZ
                        AccLowConfig.eDataRate.DataRate_200HZ => 5E-3, // 200.00  HZ
                        AccLowConfig.eDataRate.DataRate_400HZ => 2.5E-3, // 400.00  HZ
                        AccLowConfig.eDataRate.DataRate_800HZ => 1.25E-3, // 800.00  HZ
                        _ => throw new ArgumentOutOfRangeException(nameof(lowConfig)),
                    };
                // A null configuration also lands here, because type patterns never match null.
                default:
                    throw new IOException("No valid Acc-Configuration found");
            }
        }

        #endregion


        #region Filt1BW

        /// <summary>
        /// Low maps to 1 and High to 0, the reverse of declaration order; ToAccLowFilt1BW must keep
        /// the same pairing for a round trip.
        /// </summary>
        public static byte AccLowFilt1BWToByte(AccLowConfig.eFilt1BW data)
        {
            return data switch
            {
                AccLowConfig.eFilt1BW.Low => (byte)1,
                AccLowConfig.eFilt1BW.High => (byte)0,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Not an extension method, unlike most string converters in this class; it is called as
        /// ConfigExtensions.AccLowFilt1BWToString(value).
        /// </summary>
        public static string AccLowFilt1BWToString(AccLowConfig.eFilt1BW data)
        {
            return data switch
            {
                AccLowConfig.eFilt1BW.Low => "Low",
                AccLowConfig.eFilt1BW.High => "High",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Numeric form follows the same Low = 1, High = 0 encoding as the wire byte.
        /// </summary>
        public static double ToDouble(this AccLowConfig.eFilt1BW data)
        {
            return data switch
            {
                AccLowConfig.eFilt1BW.Low => 1,
                AccLowConfig.eFilt1BW.High => 0,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        public static uint ToUint(this AccLowConfig.eFilt1BW data)
        {
            return data switch
            {
                AccLowConfig.eFilt1BW.Low => 1,
                AccLowConfig.eFilt1BW.High => 0,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Byte 0 decodes to High and 1 to Low; any other value, e.g. 2, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static AccLowConfig.eFilt1BW ToAccLowFilt1BW(this byte data)
        {
            return data switch
            {
                0 => AccLowConfig.eFilt1BW.High,
                1 => AccLowConfig.eFilt1BW.Low,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        #endregion

        /// <summary>
        /// Exact frequency in hertz, the only low-rate helper that returns 12.5 rather than 12 for
        /// the lowest rate.
        /// </summary>
        public static double AccLowDataRateToDoubleFreq(this AccLowConfig.eDataRate rate)
        {
            return rate switch
            {
                AccLowConfig.eDataRate.DataRate_12_5HZ => 12.5, // 12.5 HZ
                AccLowConfig.eDataRate.DataRate_25HZ => 25, // 25 HZ
                AccLowConfig.eDataRate.DataRate_50HZ => 50, // 50 HZ
                AccLowConfig.eDataRate.DataRate_100HZ => 100, // 100 HZ
                AccLowConfig.eDataRate.DataRate_200HZ => 200, // 200 HZ
                AccLowConfig.eDataRate.DataRate_400HZ => 400, // 400 HZ
                AccLowConfig.eDataRate.DataRate_800HZ => 800, // 800 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        #region OSR

        /// <summary>
        /// Each of the four oversampling codes is written as its own enum value; undefined values
        /// throw.
        /// </summary>
        public static byte AccLowOversamplingRateToByte(AccLowConfig.eOversamplingRate data)
        {
            return data switch
            {
                AccLowConfig.eOversamplingRate.OSR_0 => (byte)AccLowConfig.eOversamplingRate.OSR_0,
                AccLowConfig.eOversamplingRate.OSR_1 => (byte)AccLowConfig.eOversamplingRate.OSR_1,
                AccLowConfig.eOversamplingRate.OSR_2 => (byte)AccLowConfig.eOversamplingRate.OSR_2,
                AccLowConfig.eOversamplingRate.OSR_3 => (byte)AccLowConfig.eOversamplingRate.OSR_3,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Label is just the oversampling index as text, "0" to "3".
        /// </summary>
        public static string AccLowOversamplingRateToString(this AccLowConfig.eOversamplingRate data)
        {
            return data switch
            {
                AccLowConfig.eOversamplingRate.OSR_0 => "0",
                AccLowConfig.eOversamplingRate.OSR_1 => "1",
                AccLowConfig.eOversamplingRate.OSR_2 => "2",
                AccLowConfig.eOversamplingRate.OSR_3 => "3",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Index 0..3 as a double, matching the label text.
        /// </summary>
        public static double ToDouble(this AccLowConfig.eOversamplingRate data)
        {
            return data switch
            {
                AccLowConfig.eOversamplingRate.OSR_0 => 0,
                AccLowConfig.eOversamplingRate.OSR_1 => 1,
                AccLowConfig.eOversamplingRate.OSR_2 => 2,
                AccLowConfig.eOversamplingRate.OSR_3 => 3,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Same index 0..3 as uint.
        /// </summary>
        public static uint ToUint(this AccLowConfig.eOversamplingRate data)
        {
            return data switch
            {
                AccLowConfig.eOversamplingRate.OSR_0 => 0,
                AccLowConfig.eOversamplingRate.OSR_1 => 1,
                AccLowConfig.eOversamplingRate.OSR_2 => 2,
                AccLowConfig.eOversamplingRate.OSR_3 => 3,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Only bytes equal to one of the four enum values are accepted; others throw.
        /// </summary>
        public static AccLowConfig.eOversamplingRate ToAccLowOversamplingRate(this byte data)
        {
            return data switch
            {
                (byte)AccLowConfig.eOversamplingRate.OSR_0 => AccLowConfig.eOversamplingRate.OSR_0,
                (byte)AccLowConfig.eOversamplingRate.OSR_1 => AccLowConfig.eOversamplingRate.OSR_1,
                (byte)AccLowConfig.eOversamplingRate.OSR_2 => AccLowConfig.eOversamplingRate.OSR_2,
                (byte)AccLowConfig.eOversamplingRate.OSR_3 => AccLowConfig.eOversamplingRate.OSR_3,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        #endregion

        #region THRESHOLD

        /// <summary>
        /// The threshold byte counts steps of 8 milli-g, e.g. raw 25 → 200 mg → 200 × 9.80665 /
        /// 1000 ≈ 1.961 m/s²; the largest byte, 255, gives 2040 mg, which fits in the ushort.
        /// </summary>
        public static double ToAccLowThreshold(byte RawVal)
        {
            return ConvertUnitMilliGToMpss((ushort)(RawVal * 8));
        }

        /// <summary>
        /// Truncates twice: 2.0 m/s² → 2000 / 9.80665 ≈ 203.9 → 203 mg, then integer division 203 /
        /// 8 = 25, so the written byte is 25.
        /// </summary>
        public static byte AccLowThresholdToRawVal(double ThresholdMpss)
        {
            return (byte)(ConvertUnitMpssToMilliG(ThresholdMpss) / 8);
        }

        #endregion

        #region Num_OF_POINTS

        /// <summary>
        /// Not an extension method; the five accepted bytes are the numeric values of the
        /// NumOfPoints members, anything else throws.
        /// </summary>
        public static AccLowConfig.eNumOfPoints ToAccLowNumOfPoints(byte data)
        {
            return data switch
            {
                (byte)AccLowConfig.eNumOfPoints.NumOfPoints_32 => AccLowConfig.eNumOfPoints.NumOfPoints_32,
                (byte)AccLowConfig.eNumOfPoints.NumOfPoints_64 => AccLowConfig.eNumOfPoints.NumOfPoints_64,
                (byte)AccLowConfig.eNumOfPoints.NumOfPoints_128 => AccLowConfig.eNumOfPoints.NumOfPoints_128,
                (byte)AccLowConfig.eNumOfPoints.NumOfPoints_256 => AccLowConfig.eNumOfPoints.NumOfPoints_256,
                (byte)AccLowConfig.eNumOfPoints.NumOfPoints_512 => AccLowConfig.eNumOfPoints.NumOfPoints_512,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Writes the enum's own numeric value after checking that it is one of the five members.
        /// </summary>
        public static byte AccLowNumOfPointsToByte(AccLowConfig.eNumOfPoints data)
        {
            return data switch
            {
                AccLowConfig.eNumOfPoints.NumOfPoints_32 => (byte)AccLowConfig.eNumOfPoints.NumOfPoints_32,
                AccLowConfig.eNumOfPoints.NumOfPoints_64 => (byte)AccLowConfig.eNumOfPoints.NumOfPoints_64,
                AccLowConfig.eNumOfPoints.NumOfPoints_128 => (byte)AccLowConfig.eNumOfPoints.NumOfPoints_128,
                AccLowConfig.eNumOfPoints.NumOfPoints_256 => (byte)AccLowConfig.eNumOfPoints.NumOfPoints_256,
                AccLowConfig.eNumOfPoints.NumOfPoints_512 => (byte)AccLowConfig.eNumOfPoints.NumOfPoints_512,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Label is the point count as decimal text.
        /// </summary>
        public static string AccLowNumOfPointsToString(this AccLowConfig.eNumOfPoints data)
        {
            return data switch
            {
                AccLowConfig.eNumOfPoints.NumOfPoints_32 => "32",
                AccLowConfig.eNumOfPoints.NumOfPoints_64 => "64",
                AccLowConfig.eNumOfPoints.NumOfPoints_128 => "128",
                AccLowConfig.eNumOfPoints.NumOfPoints_256 => "256",
                AccLowConfig.eNumOfPoints.NumOfPoints_512 => "512",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        #endregion

        /// <summary>
        /// Consumes exactly AccLowConfigSize (7) bytes in fixed order; initializer expressions run
        /// top to bottom, so the field order here is the wire order. A bad byte throws after the
        /// bytes before it have already been consumed.
        /// </summary>
        public static AccLowConfig ReadAccLowConfig(this BinaryReader reader)
        {
            return new AccLowConfig
            {
                Range = ToAccLowDataRange(reader.ReadByte()),
                DataRate = ToAccLowDataRate(reader.ReadByte()),
                Filt1BW = ToAccLowFilt1BW(reader.ReadByte()),
                OversamplingRate = ToAccLowOversamplingRate(reader.ReadByte()),
                Threshold_Mpss = ToAccLowThreshold(reader.ReadByte()),
                NumOfPoints = ToAccLowNumOfPoints(reader.ReadByte()),
                FixDataRate = (reader.ReadByte() != 0)
            };
        }

        /// <summary>
        /// Same layout as ReadAccLowConfig at offsets 0..6; the span must hold at least 7 bytes or
        /// indexing throws IndexOutOfRangeException.
        /// </summary>
        public static AccLowConfig ParseAccLowConfig(this ReadOnlySpan<byte> data)
        {
            return new AccLowConfig
            {
                Range = ToAccLowDataRange(data[0]),
                DataRate = ToAccLowDataRate(data[1]),
                Filt1BW = ToAccLowFilt1BW(data[2]),
                OversamplingRate = ToAccLowOversamplingRate(data[3]),
                Threshold_Mpss = ToAccLowThreshold(data[4]),
                NumOfPoints = ToAccLowNumOfPoints(data[5]),
                FixDataRate = (data[6] != 0)
            };
        }

        /// <summary>
        /// Skips the single padding byte so the stream ends up 8 bytes past the start, matching
        /// WritePadded(AccLowConfig).
        /// </summary>
        public static AccLowConfig ReadAccLowConfigPadded(this BinaryReader reader)
        {
            AccLowConfig config = ReadAccLowConfig(reader);
            reader.ReadBytes(1);

            return config;
        }

        /// <summary>
        /// Byte-for-byte mirror of ReadAccLowConfig; the threshold passes through
        /// AccLowThresholdToRawVal, so it is quantized to 8 mg steps and may not round-trip
        /// exactly.
        /// </summary>
        public static void Write(this BinaryWriter writer, AccLowConfig config)
        {
            writer.Write(AccLowDataRangeToByte(config.Range));
            writer.Write(AccLowDataRateToByte(config.DataRate));
            writer.Write(AccLowFilt1BWToByte(config.Filt1BW));
            writer.Write(AccLowOversamplingRateToByte(config.OversamplingRate));
            writer.Write(AccLowThresholdToRawVal(config.Threshold_Mpss));
            writer.Write(AccLowNumOfPointsToByte(config.NumOfPoints));
            writer.Write((byte)(config.FixDataRate ? 1 : 0));
        }

        /// <summary>
        /// Writes the 7-byte block followed by one zero byte, giving the 8-byte layout that
        /// ReadAccLowConfigPadded expects.
        /// </summary>
        public static void WritePadded(this BinaryWriter writer, AccLowConfig config)
        {
            byte[] padding = new byte[1];
            for (uint i = 0; i < padding.Length; i++)
            {
                padding[i] = 0;
            }

            Write(writer, config);
            writer.Write(padding);
        }

        #endregion


        #region AccHighExtensionMethods

        /// <summary>
        /// Accepts only the five high-rate codes; any other byte throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static AccHighConfig.eDataRate ToAccHighDataRate(this byte data)
        {
            return data switch
            {
                (byte)AccHighConfig.eDataRate.DataRate_400HZ => AccHighConfig.eDataRate.DataRate_400HZ,
                (byte)AccHighConfig.eDataRate.DataRate_800HZ => AccHighConfig.eDataRate.DataRate_800HZ,
                (byte)AccHighConfig.eDataRate.DataRate_1600HZ => AccHighConfig.eDataRate.DataRate_1600HZ,
                (byte)AccHighConfig.eDataRate.DataRate_3200HZ => AccHighConfig.eDataRate.DataRate_3200HZ,
                (byte)AccHighConfig.eDataRate.DataRate_6400HZ => AccHighConfig.eDataRate.DataRate_6400HZ,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Writes the enum's numeric value after checking that it is one of the five defined rates.
        /// </summary>
        public static byte AccHighDataRateToByte(AccHighConfig.eDataRate data)
        {
            return data switch
            {
                AccHighConfig.eDataRate.DataRate_400HZ => (byte)AccHighConfig.eDataRate.DataRate_400HZ,
                AccHighConfig.eDataRate.DataRate_800HZ => (byte)AccHighConfig.eDataRate.DataRate_800HZ,
                AccHighConfig.eDataRate.DataRate_1600HZ => (byte)AccHighConfig.eDataRate.DataRate_1600HZ,
                AccHighConfig.eDataRate.DataRate_3200HZ => (byte)AccHighConfig.eDataRate.DataRate_3200HZ,
                AccHighConfig.eDataRate.DataRate_6400HZ => (byte)AccHighConfig.eDataRate.DataRate_6400HZ,
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Display label in hertz for each of the five rates.
        /// </summary>
        public static string AccHighDataRateToString(this AccHighConfig.eDataRate data)
        {
            return data switch
            {
                AccHighConfig.eDataRate.DataRate_400HZ => "400 Hz",
                AccHighConfig.eDataRate.DataRate_800HZ => "800 Hz",
                AccHighConfig.eDataRate.DataRate_1600HZ => "1600 Hz",
                AccHighConfig.eDataRate.DataRate_3200HZ => "3200 Hz",
                AccHighConfig.eDataRate.DataRate_6400HZ => "6400 Hz",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Low-pass bandwidth byte must equal one of the five enum values; anything else throws.
        /// </summary>
        public static AccHighConfig.eLowPassBandwidth ToAccHighFreqLowPass(this byte data)
        {
            return data switch
            {
                (byte)AccHighConfig.eLowPassBandwidth.LowPassBandwidth_200HZ => AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_200HZ,

                (byte)AccHighConfig.eLowPassBandwidth.LowPassBandwidth_400HZ => AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_400HZ,

                (byte)AccHighConfig.eLowPassBandwidth.LowPassBandwidth_800HZ => AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_800HZ,

                (byte)AccHighConfig.eLowPassBandwidth.LowPassBandwidth_1600HZ => AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_1600HZ,

                (byte)AccHighConfig.eLowPassBandwidth.LowPassBandwidth_3200HZ => AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_3200HZ,

                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Inverse of ToAccHighFreqLowPass, rejecting undefined enum values.
        /// </summary>
        public static byte AccHighFreqLowPassToByte(AccHighConfig.eLowPassBandwidth data)
        {
            return data switch
            {
                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_200HZ => (byte)AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_200HZ,

                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_400HZ => (byte)AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_400HZ,

                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_800HZ => (byte)AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_800HZ,

                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_1600HZ => (byte)AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_1600HZ,

                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_3200HZ => (byte)AccHighConfig
                    .eLowPassBandwidth.LowPassBandwidth_3200HZ,

                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Display label for the low-pass bandwidth.
        /// </summary>
        public static string AccHighFreqLowPassToString(this AccHighConfig.eLowPassBandwidth data)
        {
            return data switch
            {
                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_200HZ => "200 Hz",
                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_400HZ => "400 Hz",
                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_800HZ => "800 Hz",
                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_1600HZ => "1600 Hz",
                AccHighConfig.eLowPassBandwidth.LowPassBandwidth_3200HZ => "3200 Hz",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }


        /// <summary>
        /// Not an extension method; maps the four high-pass corner codes and throws for any other
        /// byte.
        /// </summary>
        public static AccHighConfig.eHighPassFilterCorner ToAccHighFreqHighPass(byte data)
        {
            return data switch
            {
                (byte)AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_0 => AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_0,

                (byte)AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_1 => AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_1,

                (byte)AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_2 => AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_2,

                (byte)AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_3 => AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_3,

                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Inverse of ToAccHighFreqHighPass with the same four accepted values.
        /// </summary>
        public static byte AccHighFreqHighPassToByte(AccHighConfig.eHighPassFilterCorner data)
        {
            return data switch
            {
                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_0 => (byte)AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_0,

                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_1 => (byte)AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_1,

                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_2 => (byte)AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_2,

                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_3 => (byte)AccHighConfig
                    .eHighPassFilterCorner.HighPassFilter_Corner_3,

                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Label uses the corner index, e.g. "Corner 2".
        /// </summary>
        public static string AccHighFreqHighPassToString(this AccHighConfig.eHighPassFilterCorner data)
        {
            return data switch
            {
                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_0 => "Corner 0",
                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_1 => "Corner 1",
                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_2 => "Corner 2",
                AccHighConfig.eHighPassFilterCorner.HighPassFilter_Corner_3 => "Corner 3",
                _ => throw new ArgumentOutOfRangeException(nameof(data)),
            };
        }

        /// <summary>
        /// Tenths of a hertz as for the low-rate helper; the largest, 6400 Hz, gives 64000, well
        /// inside uint.
        /// </summary>
        public static uint AccHighDataRateToFreq10thHerz(this AccHighConfig.eDataRate rate)
        {
            return rate switch
            {
                AccHighConfig.eDataRate.DataRate_400HZ => 4000, // 400.00 HZ
                AccHighConfig.eDataRate.DataRate_800HZ => 8000, // 800.00 HZ
                AccHighConfig.eDataRate.DataRate_1600HZ => 16000, // 1600.00 HZ
                AccHighConfig.eDataRate.DataRate_3200HZ => 32000, // 3200.00 HZ
                AccHighConfig.eDataRate.DataRate_6400HZ => 64000, // 6400.00 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Whole hertz; all high rates are integers, so nothing is lost.
        /// </summary>
        public static uint AccHighDataRateToFreqUInt(this AccHighConfig.eDataRate rate)
        {
            return rate switch
            {
                AccHighConfig.eDataRate.DataRate_400HZ => 400, // 400.00 HZ
                AccHighConfig.eDataRate.DataRate_800HZ => 800, // 800.00 HZ
                AccHighConfig.eDataRate.DataRate_1600HZ => 1600, // 1600.00 HZ
                AccHighConfig.eDataRate.DataRate_3200HZ => 3200, // 3200.00 HZ
                AccHighConfig.eDataRate.DataRate_6400HZ => 6400, // 6400.00 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Same values as AccHighDataRateToFreqUInt, returned as double.
        /// </summary>
        public static double AccHighDataRateToFreq(this AccHighConfig.eDataRate rate)
        {
            return rate switch
            {
                AccHighConfig.eDataRate.DataRate_400HZ => 400, // 400.00 HZ
                AccHighConfig.eDataRate.DataRate_800HZ => 800, // 800.00 HZ
                AccHighConfig.eDataRate.DataRate_1600HZ => 1600, // 1600.00 HZ
                AccHighConfig.eDataRate.DataRate_3200HZ => 3200, // 3200.00 HZ
                AccHighConfig.eDataRate.DataRate_6400HZ => 6400, // 6400.00 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Identical results to AccHighDataRateToFreq; it exists alongside it to mirror
        /// AccLowDataRateToDoubleFreq.
        /// </summary>
        public static double AccHighDataRateToDoubleFreq(this AccHighConfig.eDataRate rate)
        {
            return rate switch
            {
                AccHighConfig.eDataRate.DataRate_400HZ => 400, // 400.00 HZ
                AccHighConfig.eDataRate.DataRate_800HZ => 800, // 800.00 HZ
                AccHighConfig.eDataRate.DataRate_1600HZ => 1600, // 1600.00 HZ
                AccHighConfig.eDataRate.DataRate_3200HZ => 3200, // 3200.00 HZ
                AccHighConfig.eDataRate.DataRate_6400HZ => 6400, // 6400.00 HZ
                _ => throw new ArgumentOutOfRangeException(nameof(rate)),
            };
        }

        /// <summary>
        /// Reads 8 bytes: the raw flag byte kept as a one-element array, three enum bytes, the
        /// activity threshold as a ushort in tenths of g converted to m/s², and the activity time
        /// in milliseconds.
        /// </summary>
        public static AccHighConfig ReadAccHighConfig(this BinaryReader reader)
        {
            return new AccHighConfig
            {
                Flags = reader.ReadBytes(1),
                DataRate = ToAccHighDataRate(reader.ReadByte()),
                FreqLowPass = ToAccHighFreqLowPass(reader.ReadByte()),
                FreqHighPass = ToAccHighFreqHighPass(reader.ReadByte()),
                ActThreshold_Mpss = ConvertUnit10ThGToMpss(reader.ReadUInt16()),
                ActTime_Ms = reader.ReadUInt16()
            };
        }

        /// <summary>
        /// Same layout as ReadAccHighConfig from fixed offsets 0..7; BitConverter follows the
        /// platform byte order, which on little-endian hosts matches what BinaryReader reads.
        /// </summary>
        public static AccHighConfig ParseAccHighConfig(this ReadOnlySpan<byte> data)
        {
            AccHighConfig config = new AccHighConfig();
            config.Flags = new byte[] { data[0] };
            config.DataRate = ToAccHighDataRate(data[1]);
            config.FreqLowPass = ToAccHighFreqLowPass(data[2]);
            config.FreqHighPass = ToAccHighFreqHighPass(data[3]);
            // The threshold occupies offsets 4 and 5; e.g. raw 5 becomes 5 × 9.80665 / 10 ≈ 4.903
            // m/s².
            config.ActThreshold_Mpss = ConvertUnit10ThGToMpss(BitConverter.ToUInt16(data[4..]));
            config.ActTime_Ms = BitConverter.ToUInt16(data[6..]);

            return config;
        }

        /// <summary>
        /// Skips zero bytes because AccHighConfigPaddingSize is 0; kept so both accelerometer
        /// variants share the Read…Padded calling pattern.
        /// </summary>
        public static AccHighConfig ReadAccHighConfigPadded(this BinaryReader reader)
        {
            AccHighConfig config = ReadAccHighConfig(reader);
            reader.ReadBytes(0);

            return config;
        }

        /// <summary>
        /// Writes every byte in the Flags array, so the block is 8 bytes only while Flags holds
        /// exactly one byte, as the readers create it.
        /// </summary>
        public static void Write(this BinaryWriter writer, AccHighConfig config)
        {
            writer.Write(config.Flags);
            writer.Write(AccHighDataRateToByte(config.DataRate));
            writer.Write(AccHighFreqLowPassToByte(config.FreqLowPass));
            writer.Write(AccHighFreqHighPassToByte(config.FreqHighPass));
            // Threshold is truncated to whole tenths of g, e.g. 10 m/s² → 100 / 9.80665 ≈ 10.2 →
            // 10.
            writer.Write(ConvertUnitMpssTo10ThG(config.ActThreshold_Mpss));
            writer.Write(config.ActTime_Ms);
        }

        /// <summary>
        /// Identical to Write because the high block has no padding.
        /// </summary>
        public static void WritePadded(this BinaryWriter writer, AccHighConfig config)
        {
            Write(writer, config);
        }

        /// <summary>
        /// Picks the overload by runtime type; null or any other AccConfig subtype throws
        /// IOException.
        /// </summary>
        public static void Write(this BinaryWriter writer, AccConfig config)
        {
            switch (config)
            {
                case AccLowConfig cfg:
                    Write(writer, cfg);
                    break;
                case AccHighConfig cfg:
                    Write(writer, cfg);
                    break;
                default:
                    throw new IOException("No valid Acc-Config!!!");
            }
        }

        /// <summary>
        /// Padded counterpart of the dispatch above; a low config gets its one padding byte, a high
        /// config gets none.
        /// </summary>
        public static void WritePadded(this BinaryWriter writer, AccConfig config)
        {
            switch (config)
            {
                case AccLowConfig cfg:
                    WritePadded(writer, cfg);
                    break;
                case AccHighConfig cfg:
                    WritePadded(writer, cfg);
                    break;
                default:
                    throw new IOException("No valid Acc-Config!!!");
            }
        }

        #endregion

        /// <summary>
        /// Reads the 8-byte ramp block: uint tick in ms, then the increment and maximum as ushorts.
        /// </summary>
        public static RampConfig ReadRampConfig(this BinaryReader reader)
        {
            return new RampConfig
            {
                TickMS = reader.ReadUInt32(),
                IncVal = reader.ReadUInt16(),
                MaxVal = reader.ReadUInt16()
            };
        }

        /// <summary>
        /// Same ramp layout from a span, which needs at least 8 bytes; BitConverter reads with the
        /// platform byte order.
        /// </summary>
        public static RampConfig ParseRampConfig(this ReadOnlySpan<byte> data)
        {
            RampConfig config = new RampConfig();
            config.TickMS = BitConverter.ToUInt32(data[..]);
            config.IncVal = BitConverter.ToUInt16(data[4..]);
            config.MaxVal = BitConverter.ToUInt16(data[6..]);

            return config;
        }

        /// <summary>
        /// Scales the raw value by 2^-10, e.g. 1536 → 1.5.
        /// </summary>
        public static float UBattRawToV(this ushort rawValue)
        {
            return rawValue * UBattFactor;
        }

        /// <summary>
        /// Two 16-bit correction values, 4 bytes in total, with no unit conversion.
        /// </summary>
        public static DeviceConfig ReadDeviceConfig(this BinaryReader reader)
        {
            return new DeviceConfig
            {
                GainCorr = reader.ReadUInt16(),
                OffsetCorr = reader.ReadUInt16()
            };
        }

        /// <summary>
        /// Skips the 2 padding bytes that WritePadded(DeviceConfig) appends.
        /// </summary>
        public static DeviceConfig ReadDeviceConfigPadded(this BinaryReader reader)
        {
            DeviceConfig config = ReadDeviceConfig(reader);
            reader.ReadBytes(2);

            return config;
        }

        /// <summary>
        /// Reads the 25-byte LTL block into locals first, because the three sample times are stored
        /// as multiples of the polling time, which is read later in the stream and needed to turn
        /// them into seconds.
        /// </summary>
        public static LTLConfig ReadLTLConfig(this BinaryReader reader)
        {
            uint startTimestamp = reader.ReadUInt32();
            uint stopTimestamp = reader.ReadUInt32();

            // Temperatures are signed hundredths of a degree, e.g. raw -512 → -5.12 °C.
            double alarmTempMaxDegCelcius = reader.ReadInt16() / 100.0;
            ushort alarmMaxSampleTimeSecMul = reader.ReadUInt16();

            double alarmTempMinDegCelcius = reader.ReadInt16() / 100.0;
            ushort alarmMinSampleTimeSecMul = reader.ReadUInt16();

            // The delta is unsigned, so unlike the alarm limits it cannot be negative.
            double deltaTempDegCelcius = reader.ReadUInt16() / 100.0;

            ushort pollingTimeSec = reader.ReadUInt16();

            ushort sampleTimeSecMul = reader.ReadUInt16();

            // ReadBoolean takes one byte; any non-zero byte reads as true.
            bool enableLtl = reader.ReadBoolean();
            bool useStartTimestamp = reader.ReadBoolean();
            bool useStopTimestamp = reader.ReadBoolean();

            return new LTLConfig
            {
                StartTimeStamp = startTimestamp,
                StopTimeStamp = stopTimestamp,

                AlarmTempMaxDegCelcius = alarmTempMaxDegCelcius,
                AlarmMaxSampleTimeSec = GetSampleTimeSecFromSampleTimeMul(alarmMaxSampleTimeSecMul, pollingTimeSec),

                AlarmTempMinDegCelcius = alarmTempMinDegCelcius,
                AlarmMinSampleTimeSec = GetSampleTimeSecFromSampleTimeMul(alarmMinSampleTimeSecMul, pollingTimeSec),

                DeltaTempDegCelcius = deltaTempDegCelcius,

                PollingTimeSec = pollingTimeSec,
                SampleTimeSec = GetSampleTimeSecFromSampleTimeMul(sampleTimeSecMul, pollingTimeSec),

                EnableLtl = enableLtl,
                UseStartTimestamp = useStartTimestamp,
                UseStopTimestamp = useStopTimestamp
            };
        }

        /// <summary>
        /// When the LTL block is absent, nothing is consumed and a default LTLConfig is returned,
        /// so the reader position stays correct.
        /// </summary>
        public static LTLConfig ReadLTLConfig(this BinaryReader reader, bool configIncLtl)
        {
            return configIncLtl ? ReadLTLConfig(reader) : new LTLConfig();
        }

        /// <summary>
        /// Consumes the 25-byte block plus 3 padding bytes, 28 in total.
        /// </summary>
        public static LTLConfig ReadLTLConfigPadded(this BinaryReader reader)
        {
            LTLConfig config = ReadLTLConfig(reader);
            reader.ReadBytes((int)LTLConfigPaddingSize);

            return config;
        }

        /// <summary>
        /// Padded counterpart of the optional read: 28 bytes or none.
        /// </summary>
        public static LTLConfig ReadLTLConfigPadded(this BinaryReader reader, bool configIncLtl)
        {
            return configIncLtl ? ReadLTLConfigPadded(reader) : new LTLConfig();
        }

        /// <summary>
        /// Reads eight ushorts in wire order; the five acceleration values arrive in milli-g and
        /// are converted to m/s², while the three time fields stay in milliseconds.
        /// </summary>
        public static TriggerConfig ReadTrgConfig(this BinaryReader reader)
        {
            return new TriggerConfig()
            {
                AlarmThreshold_Mpss = ConvertUnitMilliGToMpss(reader.ReadUInt16()),
                TrgThreshold_Mpss = ConvertUnitMilliGToMpss(reader.ReadUInt16()),
                HoldThreshold_Mpss = ConvertUnitMilliGToMpss(reader.ReadUInt16()),
                TrgThresholdTime_Ms = reader.ReadUInt16(),
                HoldTime_Ms = reader.ReadUInt16(),
                Lvl1_Mpss = ConvertUnitMilliGToMpss(reader.ReadUInt16()),
                Lvl2_Mpss = ConvertUnitMilliGToMpss(reader.ReadUInt16()),
                Lvl2Window_Ms = reader.ReadUInt16()
            };
        }

        /// <summary>
        /// Same 16-byte trigger layout from fixed offsets 0, 2, … 14; the span must hold at least
        /// 16 bytes.
        /// </summary>
        public static TriggerConfig ParseTrgConfig(this ReadOnlySpan<byte> data)
        {
            TriggerConfig config = new TriggerConfig();
            config.AlarmThreshold_Mpss = ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[..]));
            config.TrgThreshold_Mpss = ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[2..]));
            config.HoldThreshold_Mpss = ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[4..]));
            config.TrgThresholdTime_Ms = BitConverter.ToUInt16(data[6..]);
            config.HoldTime_Ms = BitConverter.ToUInt16(data[8..]);
            config.Lvl1_Mpss = ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[10..]));
            config.Lvl2_Mpss = ConvertUnitMilliGToMpss(BitConverter.ToUInt16(data[12..]));
            config.Lvl2Window_Ms = BitConverter.ToUInt16(data[14..]);

            return config;
        }

        /// <summary>
        /// Frequency in tenths of Hz, the entry count, and two raw flag bytes, 6 bytes in total.
        /// </summary>
        public static RecordConfig ReadRecConfig(this BinaryReader reader)
        {
            return new RecordConfig
            {
                Freq_10thHz = reader.ReadUInt16(),
                NumEntries = reader.ReadUInt16(),
                SensorFlags = reader.ReadBytes(2),
            };
        }

        /// <summary>
        /// Variable-length entry: the length byte is read before the logic map and gives its byte
        /// count; ReadBytes returns fewer bytes if the stream ends early.
        /// </summary>
        public static SensorDescr ReadSensorDescr(this BinaryReader reader)
        {
            ushort addr = reader.ReadUInt16();
            byte resolution = reader.ReadByte();
            byte length = reader.ReadByte();
            byte[] logicMap = reader.ReadBytes(length);

            return new SensorDescr(addr, resolution, length, logicMap);
        }

        /// <summary>
        /// Reads numSensors entries back to back; because each is variable-length, they can only be
        /// read sequentially, and a count of 0 yields an empty array.
        /// </summary>
        public static SensorDescr[] ReadSensorDescrs(this BinaryReader reader, uint numSensors)
        {
            SensorDescr[] sensorDescrs = new SensorDescr[numSensors];

            for (int i = 0; i < numSensors; i++)
            {
                sensorDescrs[i] = ReadSensorDescr(reader);
            }

            return sensorDescrs;
        }

        /// <summary>
        /// Seconds per sample from a frequency in tenths of Hz, e.g. 125 → 12.5 Hz → 0.08 s; a
        /// frequency of 0 gives positive infinity through double division.
        /// </summary>
        public static double GetTickFactor(this RecordConfig recCfg)
        {
            return 1.0 / (recCfg.Freq_10thHz / 10.0);
        }

        /// <summary>
        /// Mirrors ReadRecConfig, but writes the whole SensorFlags array, so the 6-byte layout
        /// needs exactly two flag bytes.
        /// </summary>
        public static void Write(this BinaryWriter writer, RecordConfig config)
        {
            writer.Write(config.Freq_10thHz);
            writer.Write(config.NumEntries);
            writer.Write(config.SensorFlags);
        }

        /// <summary>
        /// Multiplies in uint so the product of two ushorts cannot overflow, e.g. 65535 × 65535
        /// fits. A product of 0 (multiplier 0) is replaced by the polling time itself.
        /// </summary>
        public static uint GetSampleTimeSecFromSampleTimeMul(ushort sampleTimeMul, ushort pollingTimeSec)
        {
            uint sampleTimeSec = (uint)pollingTimeSec * (uint)sampleTimeMul;
            if (sampleTimeSec == 0)
            {
                sampleTimeSec = pollingTimeSec;
            }

            return sampleTimeSec;
        }

        /// <summary>
        /// Rounds to the nearest multiplier with Math.Round's default to-even rule, e.g. 90 s / 60
        /// s = 1.5 → 2 and 150 / 60 = 2.5 → 2. A result of 0, e.g. 20 s with 60 s polling, is
        /// raised to 1 so the stored multiplier is never 0.
        /// </summary>
        public static ushort GetSampleTimeMulFromSampleTimeSec(uint sampleTimeSec, ushort pollingTimeSec)
        {
            ushort sampleTimeSecMul = (ushort)Math.Round((double)sampleTimeSec / (double)pollingTimeSec);
            if (sampleTimeSecMul == 0)
            {
                sampleTimeSecMul = 1;
            }

            return sampleTimeSecMul;
        }

        /// <summary>
        /// 9.80665 is standard gravity in m/s²; e.g. 1000 mg → 9.80665 m/s².
        /// </summary>
        public static double ConvertUnitMilliGToMpss(ushort valueMG)
        {
            return valueMG * 9.80665 / 1000.0;
        }

        /// <summary>
        /// Tenths of g, e.g. 20 → 19.6133 m/s².
        /// </summary>
        public static double ConvertUnit10ThGToMpss(ushort value10ThG)
        {
            return value10ThG * 9.80665 / 10.0;
        }

        /// <summary>
        /// The cast truncates toward zero, e.g. 1.0 m/s² → 101.97 → 101 mg.
        /// </summary>
        public static ushort ConvertUnitMpssToMilliG(double valueMpss)
        {
            return (ushort)(valueMpss * 1000 / 9.80665);
        }

        /// <summary>
        /// Truncates to whole tenths of g, e.g. 5.0 m/s² → 5.098 → 5.
        /// </summary>
        public static ushort ConvertUnitMpssTo10ThG(double valueMpss)
        {
            return (ushort)(valueMpss * 10 / 9.80665);
        }

        /// <summary>
        /// Mirrors ReadRampConfig: uint then two ushorts, 8 bytes.
        /// </summary>
        public static void Write(this BinaryWriter writer, RampConfig rampConfig)
        {
            writer.Write(rampConfig.TickMS);
            writer.Write(rampConfig.IncVal);
            writer.Write(rampConfig.MaxVal);
        }

        /// <summary>
        /// Mirrors ReadTrgConfig field for field; every acceleration is truncated to whole milli-g
        /// on the way out.
        /// </summary>
        public static void Write(this BinaryWriter writer, TriggerConfig config)
        {
            writer.Write(ConvertUnitMpssToMilliG(config.AlarmThreshold_Mpss));
            writer.Write(ConvertUnitMpssToMilliG(config.TrgThreshold_Mpss));
            writer.Write(ConvertUnitMpssToMilliG(config.HoldThreshold_Mpss));
            writer.Write(config.TrgThresholdTime_Ms);
            writer.Write(config.HoldTime_Ms);
            writer.Write(ConvertUnitMpssToMilliG(config.Lvl1_Mpss));
            writer.Write(ConvertUnitMpssToMilliG(config.Lvl2_Mpss));
            writer.Write(config.Lvl2Window_Ms);
        }

        /// <summary>
        /// Writes the two corrections as read, 4 bytes.
        /// </summary>
        public static void Write(this BinaryWriter writer, DeviceConfig config)
        {
            writer.Write(config.GainCorr);
            writer.Write(config.OffsetCorr);
        }

        /// <summary>
        /// Appends DeviceConfigPaddingSize zero bytes after the 4-byte block, giving the 6 bytes
        /// ReadDeviceConfigPadded consumes.
        /// </summary>
        public static void WritePadded(this BinaryWriter writer, DeviceConfig config)
        {
            byte[] padding = new byte[ConfigExtensions.DeviceConfigPaddingSize];
            for (uint i = 0; i < padding.Length; i++)
            {
                padding[i] = 0;
            }

            Write(writer, config);
            writer.Write(padding);
        }


        /// <summary>
        /// Field order and widths mirror ReadLTLConfig exactly; the sample times in seconds are
        /// turned back into multiples of PollingTimeSec, so they come back rounded to a multiple of
        /// the polling time.
        /// </summary>
        public static void Write(this BinaryWriter writer, LTLConfig config)
        {
            writer.Write(config.StartTimeStamp);
            writer.Write(config.StopTimeStamp);
            // Hundredths of a degree, truncated toward zero: 25.378 °C → 2537.8 → 2537.
            writer.Write((short)(config.AlarmTempMaxDegCelcius * 100.0));
            writer.Write(GetSampleTimeMulFromSampleTimeSec(config.AlarmMaxSampleTimeSec, config.PollingTimeSec));

            writer.Write((short)(config.AlarmTempMinDegCelcius * 100.0));
            writer.Write(GetSampleTimeMulFromSampleTimeSec(config.AlarmMinSampleTimeSec, config.PollingTimeSec));

            // Delta is written unsigned, matching the unsigned read.
            writer.Write((ushort)(config.DeltaTempDegCelcius * 100.0));

            writer.Write(config.PollingTimeSec);
            writer.Write(GetSampleTimeMulFromSampleTimeSec(config.SampleTimeSec, config.PollingTimeSec));

            writer.Write(config.EnableLtl);
            writer.Write(config.UseStartTimestamp);
            writer.Write(config.UseStopTimestamp);
        }

        /// <summary>
        /// Appends LTLConfigPaddingSize (3) zero bytes for the 28-byte block ReadLTLConfigPadded
        /// expects.
        /// </summary>
        public static void WritePadded(this BinaryWriter writer, LTLConfig config)
        {
            byte[] padding = new byte[ConfigExtensions.LTLConfigPaddingSize];
            for (uint i = 0; i < padding.Length; i++)
            {
                padding[i] = 0;
            }

            Write(writer, config);
            writer.Write(padding);
        }

        /// <summary>
        /// Wraps the array in a MemoryStream; disposing the reader also disposes the stream.
        /// </summary>
        public static Configuration ParseConfig(this byte[] config)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(config)))
            {
                return reader.ReadConfig();
            }
        }

        /// <summary>
        /// Dispatches on runtime type; a Configuration that is neither ConfigLow nor ConfigHigh, or
        /// null, writes nothing and raises no error.
        /// </summary>
        public static void Write(this BinaryWriter writer, Configuration config)
        {
            switch (config)
            {
                case ConfigLow cfg:
                    Write(writer, cfg);
                    break;
                case ConfigHigh cfg:
                    Write(writer, cfg);
                    break;
            }
        }

        /// <summary>
        /// Writes blocks in the order ReadConfig reads them: header, name, ramp, accelerometer,
        /// record, trigger, device, then the optional LTL.
        /// </summary>
        public static void Write(this BinaryWriter writer, ConfigLow configLow)
        {
            HeaderExtension.Write(writer, configLow.Header);

            ZeroTermStringFactory.WriteAsZeroTermString(writer, configLow.Name, 64);
            Write(writer, configLow.Ramp);
            // Padded write gives the 8-byte accelerometer block, matching ReadAccLowConfigPadded.
            WritePadded(writer, configLow.Acc);

            Write(writer, configLow.Record);
            Write(writer, configLow.Trigger);

            WritePadded(writer, configLow.Device);

            // LTL presence comes from the IncLtl flag here, while ReadConfig decides it from the
            // header version, so the two must agree for a written image to read back.
            if (configLow.IncLtl)
            {
                WritePadded(writer, configLow.LTL);
            }
        }

        /// <summary>
        /// Same block order as the ConfigLow writer, with the high accelerometer block in place of
        /// the low one.
        /// </summary>
        public static void Write(this BinaryWriter writer, ConfigHigh configHigh)
        {
            HeaderExtension.Write(writer, configHigh.Header);

            ZeroTermStringFactory.WriteAsZeroTermString(writer, configHigh.Name, 64);
            Write(writer, configHigh.Ramp);
            // Unpadded write is the same as padded for the high block, whose padding size is 0, so
            // it still matches ReadAccHighConfigPadded.
            Write(writer, configHigh.Acc);

            Write(writer, configHigh.Record);
            Write(writer, configHigh.Trigger);

            WritePadded(writer, configHigh.Device);

            if (configHigh.IncLtl)
            {
                WritePadded(writer, configHigh.LTL);
            }
        }
        

        /// <summary>
        /// Reads sequentially, so every step depends on the ones before it having consumed exactly
        /// their block size.
        /// </summary>
        public static Configuration ReadConfig(this BinaryReader reader)
        {
            Configuration configResult;

            // The header decides both the variant (by magic) and whether an LTL block follows (by
            // version).
            Header header = reader.ReadHeader();

            eConfigTypes configtype = IdentifyConfigType(header);

            bool configIncLtl = false;
            AccLowConfig cfgLow = null;
            AccHighConfig cfgHigh = null;
            DeviceConfig cfgDevice;


            // Name, ramp, record, trigger and device blocks are the same for both variants; only
            // the accelerometer block differs.
            string name = reader.ReadZeroTermString(64);

            RampConfig ramp = reader.ReadRampConfig();

            // The LTL block is read only when the header version is compatible with
            // Configuration.Version or ConfigHigh.Version; otherwise the configuration ends after
            // the device block.
            if (header.Version.IsCompatible(Configuration.Version) ||
                header.Version.IsCompatible(ConfigHigh.Version))
            {
                configIncLtl = true;
            }

            // With an invalid magic, neither accelerometer block is read, and the record, trigger
            // and device reads then consume bytes from that position.
            if (configtype.Equals(eConfigTypes.ConfigType_LowConfig))
            {
                cfgLow = reader.ReadAccLowConfigPadded();
            }
            else if (configtype.Equals(eConfigTypes.ConfigType_HighConfig))
            {
                cfgHigh = reader.ReadAccHighConfigPadded();
            }

            // Read in this order for every type, before the type check below.
            RecordConfig rec = reader.ReadRecConfig();
            TriggerConfig trigger = reader.ReadTrgConfig();
            cfgDevice = reader.ReadDeviceConfigPadded();

            if (configtype.Equals(eConfigTypes.ConfigType_LowConfig))
            {
                // Debug.Assert is active only in debug builds; the earlier branch on the same
                // configtype already guarantees cfgLow was set.
                Debug.Assert(cfgLow != null, nameof(cfgLow) + " != null");

                configResult = new ConfigLow(header, name, ramp, cfgLow, rec, trigger, cfgDevice,
                    reader.ReadLTLConfigPadded(configIncLtl), configIncLtl);
            }
            else if (configtype.Equals(eConfigTypes.ConfigType_HighConfig))
            {
                Debug.Assert(cfgHigh != null, nameof(cfgHigh) + " != null");

                // The LTL read happens inside the constructor call, after the device block, which
                // keeps it last in the stream.
                configResult = new ConfigHigh(header, name, ramp, cfgHigh, rec, trigger, cfgDevice,
                    reader.ReadLTLConfigPadded(configIncLtl), configIncLtl);
            }
            else
            {
                // Reached only after the record, trigger and device blocks have been read, so a
                // bad magic surfaces here unless one of those reads has already thrown.
                throw new IOException("No available Config-Type detected (Config-Magic-Number is not valid)");
            }


            return configResult;
        }

        /// <summary>
        /// Result of IdentifyConfigType; Invalid (0) stands for any magic that matches neither
        /// variant.
        /// </summary>
        public enum eConfigTypes : byte
        {
            ConfigType_Invalid = 0,
            ConfigType_LowConfig = 1,
            ConfigType_HighConfig = 2,
        }


        /// <summary>
        /// The low magic is checked first; a header whose magic matches neither known value yields
        /// ConfigType_Invalid rather than throwing, and ReadConfig turns that into an IOException.
        /// </summary>
        public static eConfigTypes IdentifyConfigType(Header configHeader)
        {
            if (configHeader.Magic.Equals(ConfigLow.Magic))
            {
                return eConfigTypes.ConfigType_LowConfig;
            }
            else if (configHeader.Magic.Equals(ConfigHigh.Magic))
            {
                return eConfigTypes.ConfigType_HighConfig;
            }
            else
            {
                return eConfigTypes.ConfigType_Invalid;
            }
        }


        /// <summary>
        /// Generate the file name where config is stored in.
        /// </summary>
        /// <param name="ext">Extension of the file. If null, no extension will be appended.</param>
        /// <returns></returns>
        public static string GenFileName(this Configuration config, string ext = null)
        {
            // The extension is appended as given, with no dot added: name "Cfg1" with ".cfg" gives
            // "Cfg1.cfg", but with "cfg" gives "Cfg1cfg".
            StringBuilder sb = new StringBuilder();
            sb.Append(config.Name);
            if (ext != null)
            {
                sb.Append(ext);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Is filename of path the same as the one we will generate?
        /// </summary>
        /// <param name="path">expected file path</param>
        /// <returns></returns>
        public static bool IsValidFileName(this Configuration config, string path)
        {
            // A substring test on the name without extension, so "MyCfg1_old.bin" counts as valid
            // for a configuration named "Cfg1".
            return Path.GetFileNameWithoutExtension(path).Contains(config.Name);
        }

        #endregion
    }
}
