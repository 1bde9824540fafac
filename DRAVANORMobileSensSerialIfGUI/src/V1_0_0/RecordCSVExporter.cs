/*
 * Writes recorded data to semicolon-separated CSV files. The static ExportCSV(records, sensors,
 * path) builds an exporter whose output folder is a new timestamp-named subfolder of path, then
 * writes one file per record. For each record, the active sensors are paired with the record's
 * signals and configured from them. A dispatch on sensor ID then writes the column headings and
 * the per-entry values. The heading writer and the value writer for a sensor type must emit the
 * same number of columns, or rows shift against the headings.
 */
using System;
using System.IO;
using System.Linq;
using DRAVANOR;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using System.Text;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class RecordCSVExporter
    {
        private readonly Record[] _records;

        private readonly IStaticPlotSensor[] _sensors;
        private readonly string _path;
        private const char seperator = ';';
        public static void ExportCSV(Record[] records, IStaticPlotSensor[] sensors, string path)
        {
            RecordCSVExporter exporter = new RecordCSVExporter(records, sensors, path);
            exporter.ExportCSV();
        }

        private RecordCSVExporter(Record[] records, IStaticPlotSensor[] sensors, string path)
        {
            // The folder name comes from the current time, so exports run at different moments
            // land in separate folders under path.
            this._path = Path.Combine(path, ISO8601.AsISO8601Filename(DateTime.Now));
            this._records = records;
            this._sensors = sensors;
        }

        public void ExportCSV()
        {
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }
            foreach (var record in _records)
            {
                ExportCSV(record);
            }

        }

        private void ExportCSV(Record record)
        {
            // The file name carries the record's time, number and maximum trigger value;
            // File.Create replaces an existing file of the same name.
            var fileName = Path.Combine(_path, $"Record_{ISO8601.AsISO8601MillisFilename(Y2KTimeTools.FromY2KTimestamp(record.Header.RecordTime))}_{record.Header.RecordNumber}_{record.Header.MaxTriggerValue}.csv");
            using FileStream fs = File.Create(fileName);
            using StreamWriter wr = new StreamWriter(fs,Encoding.UTF8);
            var sensors = RecordHelpers.GetActivePlotSensors<IStaticPlotSensor>(record, _sensors).ToArray();
            // Zip stops at the shorter sequence, so only as many signals as active sensors are
            // checked. Each must be configured and carry its sensor's ID, in the same order,
            // before ProcessStaticConfig applies its configuration for value decoding.
            foreach (var (sensor, signal) in sensors.Zip(record.Signals))
            {
                if (!signal.IsConfigured)
                {
                    throw new IOException("Signals not configured");
                }
                if (signal.ID != sensor.Sensor.ID)throw new IOException("Signals order does not match sensor order");
                sensor.ProcessStaticConfig(signal.Config);
            }
            // The file layout is a heading line and a value line for the record header, one line
            // of sensor column headings, one line per entry, then a blank line.
            ExportCSV(record.Header,wr);
            ExportCSV(sensors,wr);
            for (int i = 0; i < record.Entries.Length; i++)
            {
                // The first n-1 sensors are each followed by a separator and the last one ends the
                // line. This needs at least one active sensor; an empty array makes sensors[^1]
                // throw.
                for (int j = 0; j < sensors.Length-1; j++)
                {
                    ExportCSV(sensors[j],record.Entries[i][j],wr);
                    wr.Write(seperator);
                }

                ExportCSV(sensors[^1],record.Entries[i][^1],wr);
                wr.WriteLine();
            }
            wr.WriteLine();
        }

        private static void ExportCSV(IStaticPlotSensor[] sensors, StreamWriter wr)
        {
            for (int i = 0; i < sensors.Length-1; i++)
            {
                ExportCSV(sensors[i],wr);
                wr.Write(seperator);
            }

            ExportCSV(sensors[^1],wr);
            wr.WriteLine();
        }

        private static void ExportCSV(IStaticPlotSensor sensor, StreamWriter wr)
        {
            // IDs 1 and 17 both map to AccStaticSensor, and any ID not listed throws. A sensor
            // whose runtime type differs from the cast throws InvalidCastException.
            switch (sensor.Sensor.ID)
            {
                case 1:
                    ExportCSV((AccStaticSensor)sensor, wr);
                    break;
                case 17:
                    ExportCSV((AccStaticSensor)sensor, wr);
                    break;
                case 32768:
                    ExportCSV((RampStaticSensor)sensor, wr);
                    break;
                case 2:
                    ExportCSV((TrgStaticSensor)sensor, wr);
                    break;
                default: throw new IOException($"unsupported signal ID {sensor.Sensor.ID}");
            }
        }

        private static void ExportCSV(RecordDescr recDescr, StreamWriter wr)
        {
            // Seven heading columns, matched one-to-one by the value line below; the frequency
            // value is in tenths of a hertz.
            wr.WriteLine($"Header{seperator}MaxTriggerValue{seperator}NumSignals{seperator}RecordTick[1/10Hz]{seperator}RecordNumber{seperator}NumberOfEntries{seperator}"+
                         $"InValidFlag");
            wr.WriteLine($"{recDescr.Header}{seperator}{recDescr.MaxTriggerValue}{seperator}{recDescr.NumSignals}{seperator}{recDescr.RecordFreq_10thHz}{seperator}{recDescr.RecordNumber}" +
                         $"{seperator}{recDescr.NumberOfEntries}{seperator}{recDescr.InValidFlag}");
        }

        public static void ExportCSV(IStaticPlotSensor sensor, byte[] data, StreamWriter wr)
        {
            // Must map the same IDs to the same types as the heading dispatch, so that each value
            // column lines up under its heading.
            switch (sensor.Sensor.ID)
            {
                case 1:
                    ExportCSV((AccStaticSensor)sensor, data, wr);
                    break;
                case 17:
                    ExportCSV((AccStaticSensor)sensor, data, wr);
                    break;
                case 32768:
                    ExportCSV((RampStaticSensor)sensor, data, wr);
                    break;
                case 2:
                    ExportCSV((TrgStaticSensor)sensor, data, wr);
                    break;
                default: throw new IOException($"unsupported signal ID {sensor.Sensor.ID}");
            }
        }

        public static void ExportCSV(AccStaticSensor sensor, StreamWriter wr)
        {
            // Only AccLowSensor and AccHighSensor are accepted. Each gives three columns, for
            // example "Acc Low(X);Acc Low(Y);Acc Low(Z)".
            string id = sensor.AccSensor switch { AccLowSensor l => "Acc Low", AccHighSensor h => "Acc High", _ => throw new IOException("No valid Acc-Sensor available!!!") };
            wr.Write($"{id}(X)");
            wr.Write(seperator);
            wr.Write($"{id}(Y)");
            wr.Write(seperator);
            wr.Write($"{id}(Z)");
        }

        public static void ExportCSV(AccStaticSensor sensor, byte[] data, StreamWriter wr)
        {
            var (aX, aY, aZ) = sensor.AccSensor.GetValue(data);
            wr.Write($"{aX}");
            wr.Write(seperator);
            wr.Write($"{aY}");
            wr.Write(seperator);
            wr.Write($"{aZ}");
        }

        public static void ExportCSV(RampStaticSensor sensor, StreamWriter wr)
        {
            wr.Write($"Ramp");
        }

        public static void ExportCSV(RampStaticSensor sensor, byte[] data, StreamWriter wr)
        {
            var ramp = RampSensor.GetValue(data);
            // The value is cast to int before writing, so its integer form is written rather than
            // its own ToString text.
            wr.Write((int)ramp);
        }

        public static void ExportCSV(TrgStaticSensor sensor, StreamWriter wr)
        {
            // Two columns, matching the two values written by the value overload below.
            wr.Write($"Trg(Raw)");
            wr.Write(seperator);
            wr.Write($"Trg(Med)");
        }

        public static void ExportCSV(TrgStaticSensor sensor, byte[] data, StreamWriter wr)
        {
            var (raw, med) = sensor.TrgSensor.GetValue(data);
            wr.Write($"{raw}");
            wr.Write(seperator);
            wr.Write($"{med}");
        }

       
    }
}
