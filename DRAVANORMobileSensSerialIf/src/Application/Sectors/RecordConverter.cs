/*
 * Turns the parsed V1_0_0 records in a RecordFeature into RecordSector groups, each holding one
 * RecordInfoSector and one RecordSignalSector per signal axis. For each signal, the record's
 * entries are narrowed by signal position and then by axis. Raw samples are converted to Float32
 * bytes using a scale derived from the acceleration sensor the record contains. Accelerometer
 * signals yield three axis sectors, the trigger signal two, and the ramp signal one with its
 * entries unchanged. An unknown signal ID throws NotSupportedException. A record without an
 * acceleration signal, or with a needed signal unconfigured, also throws.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class RecordConverter
    {
        public static void Create(SectorCollection coll, IControlData data, SectorCollectionOptions options)
        {
            // Adds one RecordSector per entry of RecordData.Records, in record order.
            coll.AddRange(((RecordFeature)data.Get<RecordFeature>()).ToRecordSector(options));
        }

        /// <summary>
        /// Wraps the feature's raw bytes unchanged as a 0x92 binary sector, with no parsing.
        /// </summary>
        internal static RecordRawSector ToRawRecordSector(this RecordFeature recordFeat)
        {
            return new RecordRawSector(recordFeat.RawData);
        }

        private static RecordSector[] ToRecordSector(this RecordFeature recordFeat, SectorCollectionOptions options)
        {
            RecordSector[] ret = new RecordSector[recordFeat.RecordData.Records.Length];
            for (int i = 0; i < ret.Length; ++i)
            {
                V1_0_0.Record record = recordFeat.RecordData.Records[i];

                ret[i] = new RecordSector(
                    info: record.Header.ToRecordInfoSector(),
                    signals: record.ToRecordSignalSectors(options)
                );
            }

            return ret;
        }

        /// <summary>
        /// The record frequency is stored in tenths of hertz and divided by 10.0f, so a stored
        /// 16000 becomes 1600.0 Hz. The record time is converted from its Y2K timestamp form.
        /// </summary>
        private static RecordInfoSector ToRecordInfoSector(this V1_0_0.RecordDescr recordDescr)
        {
            return new RecordInfoSector(
                deviceSerial: recordDescr.DeviceSerial,
                fwVersion: recordDescr.DeviceFwVersion,
                triggerTime: Y2KTimeTools.FromY2KTimestamp(recordDescr.RecordTime),
                triggerValue: recordDescr.MaxTriggerValue,
                preTriggerSamples: recordDescr.PreTriggerSamples,
                sampleFreq: recordDescr.RecordFreq_10thHz / 10.0f);
        }

        /// <summary>
        /// The signal's position in record.Signals, not its ID, selects its data from the entries.
        /// Each signal may add several sectors, and they are appended in signal order.
        /// </summary>
        private static RecordSignalSector[] ToRecordSignalSectors(this V1_0_0.Record record, SectorCollectionOptions options)
        {
            List<RecordSignalSector> retList = new();

            for (int idx = 0; idx < record.Signals.Length; idx++)
            {
                // ExtractNSensorData is given the loop index, so signals and their entry data must
                // stay aligned by position.
                retList.AddRange(record.Signals[idx].ToRecordSignalSector(record, V1_0_0.RecordFactory.ExtractNSensorData(record.Entries, idx), options));
            }

            return retList.ToArray();
        }

        private static RecordSignalSector[] ToRecordSignalSector(this V1_0_0.Signal signal, V1_0_0.Record record, byte[][] entries, SectorCollectionOptions options)
        {
            // Each supported ID maps to a builder with a fixed sector ID, unit and names. Any
            // other ID aborts the whole record with NotSupportedException.
            return signal.ID switch
            {
                (ushort)V1_0_0.SID.AccLow => AccLowGetSignalSector(signal, record, entries, options),
                (ushort)V1_0_0.SID.AccHigh => AccHighGetSignalSector(signal, record, entries, options),
                (ushort)V1_0_0.SID.Trigger => TriggerGetSignalSector(signal, record, entries, options),
                (ushort)V1_0_0.SID.Ramp => RampGetSignalSector(signal, record, entries, options),
                _ => throw new NotSupportedException("Signal ID not supported"),
            };
        }

        /// <summary>
        /// The scale is computed once per call and reused for all samples of the three axes.
        /// GetAccScale takes the first AccLow or AccHigh signal of the record, not necessarily this
        /// one.
        /// </summary>
        private static RecordSignalSector[] AccLowGetSignalSector(V1_0_0.Signal signal, V1_0_0.Record record, byte[][] entries, SectorCollectionOptions options)
        {
            //12Bit -> Generate m/s^2 with scale gathered from
            //signal.Config
            float fac = Convert.ToSingle(record.GetAccScale());
            // Axes X, Y and Z use axis indexes 0 to 2, with 2-byte raw samples that become 4-byte
            // Float32 values. For example, a raw 12-bit value of 100 with a factor of 0.01 yields
            // the bytes of 1.0f.
            return new RecordSignalSector[]
            {
                    new RecordSignalSector(0x8220, BaseUnits.Metre_Second_Second, "AccLow", "Acc0", "X", 0,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 0, 2, data => data.ConvertRawInt12ToSingleRaw(fac))),
                    new RecordSignalSector(0x8220, BaseUnits.Metre_Second_Second, "AccLow", "Acc0", "Y", 1,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 1, 2, data => data.ConvertRawInt12ToSingleRaw(fac))),
                    new RecordSignalSector(0x8220, BaseUnits.Metre_Second_Second, "AccLow", "Acc0", "Z", 2,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 2, 2, data => data.ConvertRawInt12ToSingleRaw(fac)))
            };
        }

        /// <summary>
        /// Same layout as the AccLow builder, with sector ID 0x8320 and sensor name "AccHigh". The
        /// scale still comes from whichever acceleration signal appears first in the record.
        /// </summary>
        private static RecordSignalSector[] AccHighGetSignalSector(V1_0_0.Signal signal, V1_0_0.Record record, byte[][] entries, SectorCollectionOptions options)
        {
            //12Bit -> Generate m/s^2 with scale gathered from
            //signal.Config
            float fac = Convert.ToSingle(record.GetAccScale());

            return new RecordSignalSector[]
            {
                    new RecordSignalSector(0x8320, BaseUnits.Metre_Second_Second, "AccHigh", "Acc0", "X", 0,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 0, 2, data => data.ConvertRawInt12ToSingleRaw(fac))),
                    new RecordSignalSector(0x8320, BaseUnits.Metre_Second_Second, "AccHigh", "Acc0", "Y", 1,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 1, 2, data => data.ConvertRawInt12ToSingleRaw(fac))),
                    new RecordSignalSector(0x8320, BaseUnits.Metre_Second_Second, "AccHigh", "Acc0", "Z", 2,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 2, 2, data => data.ConvertRawInt12ToSingleRaw(fac)))
            };
        }

        /// <summary>
        /// The trigger scale divides the acceleration scale by a sample count, so it needs both an
        /// acceleration signal and a configured trigger signal.
        /// </summary>
        private static RecordSignalSector[] TriggerGetSignalSector(V1_0_0.Signal signal, V1_0_0.Record record, byte[][] entries, SectorCollectionOptions options)
        {
            float fac = Convert.ToSingle(record.GetTriggerScale());

            // Two channels, TrgRaw and TrgMed, at axis indexes 0 and 1. Each takes 4-byte raw
            // Int32 samples and scales them into Float32.
            return new RecordSignalSector[]
            {
                    new RecordSignalSector(0xA002, BaseUnits.Metre_Second_Second, "Trigger", "TrgImpact", "TrgRaw", 0,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 0, 4, data => data.ConvertRawInt32ToSingleRaw(fac))),
                    new RecordSignalSector(0xA002, BaseUnits.Metre_Second_Second, "Trigger", "TrgImpact", "TrgMed", 1,  BaseType.Float32, 4,
                        V1_0_0.RecordFactory.ExtractSensorAxisData(entries, 1, 4, data => data.ConvertRawInt32ToSingleRaw(fac)))
            };
        }

        private static RecordSignalSector[] RampGetSignalSector(V1_0_0.Signal signal, V1_0_0.Record record, byte[][] entries, SectorCollectionOptions options)
        {
            // Ramp entries are passed through as 2-byte Int16 values, with no unit and no scaling.
            return new RecordSignalSector[] { new RecordSignalSector(0x8110, BaseUnits.None, "Ramp", "Ramp", "", 0,  BaseType.Int16, 2, entries) };
        }

        enum UsedAccSens : byte
        {
            None,
            AccHigh,
            AccLow,
        }
        /// <summary>
        /// Scans signals in order and returns the kind of the first AccLow or AccHigh signal found.
        /// If both are present, the earlier one decides. None means the record has neither.
        /// </summary>
        private static UsedAccSens GetTypeOfAccSens(this V1_0_0.Record record)
        {
            V1_0_0.Signal? accSignal = record.Signals.FirstOrDefault(sig => ((sig.ID == (ushort)V1_0_0.SID.AccLow) || (sig.ID == (ushort)V1_0_0.SID.AccHigh)));
            if (accSignal != null)
            {
                if (accSignal.ID == (ushort)V1_0_0.SID.AccLow)
                {
                    return UsedAccSens.AccLow;
                }
                else if(accSignal.ID == (ushort)V1_0_0.SID.AccHigh)
                {
                    return UsedAccSens.AccHigh;
                }
            }

            return UsedAccSens.None;
        }

        /// <summary>
        /// First throws InvalidOperationException if no AccLow signal exists. An unconfigured
        /// signal throws a plain Exception before its Config is read.
        /// </summary>
        private static V1_0_0.AccLowStaticConfig GetAccLowConfig(this V1_0_0.Record record)
        {
            V1_0_0.Signal accSignal = record.Signals.First(sig => sig.ID == (ushort)V1_0_0.SID.AccLow);
            if (accSignal!.IsConfigured == false)
            {
                throw new Exception("Acc Sensor has to be configured");
            }

            return V1_0_0.AccStaticConfigExtensions.GetPlotConfigLow(accSignal.Config);
        }

        /// <summary>
        /// Same rules as GetAccLowConfig, applied to the AccHigh signal.
        /// </summary>
        private static V1_0_0.AccHighStaticConfig GetAccHighConfig(this V1_0_0.Record record)
        {
            V1_0_0.Signal accSignal = record.Signals.First(sig => sig.ID == (ushort)V1_0_0.SID.AccHigh);
            if (accSignal!.IsConfigured == false)
            {
                throw new Exception("Acc Sensor has to be configured");
            }

            return V1_0_0.AccStaticConfigExtensions.GetPlotConfigHigh(accSignal.Config);
        }

        /// <summary>
        /// Same rules for the Trigger signal. It is called only from GetTriggerScale.
        /// </summary>
        private static V1_0_0.TriggerStaticConfig GetTrgConfig(this V1_0_0.Record record)
        {
            V1_0_0.Signal trgSignal = record.Signals.First(sig => sig.ID == (ushort)V1_0_0.SID.Trigger);
            if (trgSignal.IsConfigured == false)
            {
                throw new Exception("Trigger Sensor has to be configured");
            }

            return V1_0_0.TriggerStaticConfigExtensions.GetPlotConfig(trgSignal.Config);
        }

        /// <summary>
        /// Decodes the raw bytes as a signed 12-bit value, multiplies by the factor, and returns
        /// the four bytes of the resulting float.
        /// </summary>
        private static byte[] ConvertRawInt12ToSingleRaw(this byte[] raw, float fac)
        {
            int value = V1_0_0.Signed12BitExtensions.ToInt12(raw);
            float ret = value * fac;
            return BitConverter.GetBytes(ret);
        }

        private static byte[] ConvertRawInt32ToSingleRaw(this byte[] raw, float fac)
        {
            // BitConverter.ToInt32 reads the first four bytes in machine byte order and throws if
            // fewer are given.
            int value = BitConverter.ToInt32(raw);
            float ret = value * fac;
            return BitConverter.GetBytes(ret);
        }

        /// <summary>
        /// For AccHigh, the full-scale value is fixed at 200.0 whatever the configuration holds.
        /// AccLow reads it from the configured Range.
        /// </summary>
        private static double GetAccMaxG(this V1_0_0.AccHighStaticConfig accConfig)
        {
            return 200.0;
        }

        private static double GetAccMaxG(this V1_0_0.AccLowStaticConfig accConfig)
        {
           return V1_0_0.ConfigExtensions.ToDouble(accConfig.Range);
        }

        /// <summary>
        /// Chooses the high or low sensor's configuration by GetTypeOfAccSens and converts its
        /// full-scale value into a per-count factor. A record without either signal throws
        /// IOException.
        /// </summary>
        public static double GetAccScale(this V1_0_0.Record record)
        {
            UsedAccSens accType = record.GetTypeOfAccSens();
            if(accType.Equals(UsedAccSens.AccHigh))
            {
                V1_0_0.AccHighStaticConfig config = record.GetAccHighConfig();
                return config.GetAccScale();
            }
            else if(accType.Equals(UsedAccSens.AccLow))
            {
                V1_0_0.AccLowStaticConfig config = record.GetAccLowConfig();
                return config.GetAccScale();
            }

            throw new IOException("No Acc-Sensor included in Record!!!");
        }

        private static double GetAccScale(this V1_0_0.AccLowStaticConfig accConfig)
        {
            return V1_0_0.AccLowSensor.CalcMPSSFactorFromMaxG(accConfig.GetAccMaxG());
        }

        private static double GetAccScale(this V1_0_0.AccHighStaticConfig accConfig)
        {
            return V1_0_0.AccHighSensor.CalcMPSSFactorFromMaxG(accConfig.GetAccMaxG());
        }

        /// <summary>
        /// Takes the sample rate, in tenths of hertz, and the acceleration scale from the same
        /// sensor configuration. It then gets a sample count from the trigger threshold time in
        /// milliseconds and divides the scale by it. For example, an accScale of 0.02 over 50
        /// samples gives 0.0004 per raw count.
        /// </summary>
        private static double GetTriggerScale(this V1_0_0.Record record)
        {
            UsedAccSens accSense = record.GetTypeOfAccSens();

            double accScale;
            uint sampleRate;

            if (accSense.Equals(UsedAccSens.AccHigh))
            {
                V1_0_0.AccHighStaticConfig cfg = record.GetAccHighConfig();
                sampleRate = V1_0_0.ConfigExtensions.AccHighDataRateToFreq10thHerz(cfg.DataRate);
                accScale = cfg.GetAccScale();
            }
            else if (accSense.Equals(UsedAccSens.AccLow))
            {
                V1_0_0.AccLowStaticConfig cfg = record.GetAccLowConfig();
                sampleRate = V1_0_0.ConfigExtensions.AccLowDataRateToFreq10thHerz(cfg.DataRate);
                accScale = cfg.GetAccScale();
            }
            else
            {
                throw new IOException("No Acc-Sensor included in Record!!!");
            }

            var trgCfg = record.GetTrgConfig();
            double samples = V1_0_0.TrgSensor.CalcNumSamples(trgCfg.TrgThresholdTime_Ms, sampleRate);

            // samples is a double, so zero samples give infinity or
            // NaN rather than an exception.
            return accScale / samples;
        }
    }
}
