/*
 * Converts parsed LogData into StatisticLog objects. A header map is built once from the log's
 * value descriptors. Each parsed entry then gets its headers by value ID, its records converted
 * data set by data set into the Device log types, and a name and handle from the converter's
 * callbacks. The stream overloads first parse with the STAT header and then run the same
 * conversion.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0.Log {
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using DRAVANOR.Device;

    public static class LogFactory {
        public static Result<StatisticLog[], IString> ParseStatisticLogs(LogDataConverter converter, Stream stream) {
            return LogIOHelper.ParseLog(stream, StatsiticIOHelper.StatHeader, converter.converter)
                .OnOk(v => CreateLogs(converter, v));
        }

        public static StatisticLog[] CreateLogs(LogDataConverter converter, LogData statistic) {
            // Headers are built once per log, keyed by value ID, and shared by all entries.
            Dictionary<byte, LogHeader> logHeadersMap = CreateLogHeaderMap(converter, statistic.Descr.Values);
            // One StatisticLog is made per parsed entry, in entry order.
            StatisticLog[] logs = new StatisticLog[statistic.Entries.Length];
            for (int i = 0; i < logs.Length; i++) logs[i] = CreateLog(converter, statistic.Entries[i], logHeadersMap);
            return logs;
        }

        public static Result<StatisticLog[], IString> CreateLogs(LogDataConverter converter, Stream stream) {
            return LogIOHelper.ParseLog(stream, StatsiticIOHelper.StatHeader, converter.converter)
                .OnOk(v => CreateLogs(converter, v));
        }

        private static IDString StatIDName(LogDataConverter converter, LogEntry entry) {
            return new IDString(converter.EntryHandle(entry.ID), converter.converter.Name(entry.Entry), true);
        }

        private static Dictionary<byte, LogHeader> CreateLogHeaderMap(LogDataConverter converter, LogValueDescr[] values) {
            Dictionary<byte, LogHeader> map = new Dictionary<byte, LogHeader>();
            // Dictionary.Add throws ArgumentException if two value descriptors share an ID.
            foreach (LogValueDescr value in values) map.Add(value.ID, converter.LogHeader(value));
            return map;
        }

        private static DRAVANOR.Device.LogEntry CreateLogEntry(object[] values) {
            return new DRAVANOR.Device.LogEntry(values.Select(val => new LogValue(val, true)).ToArray());
        }

        private static DRAVANOR.Device.LogEntry CreateLogEntry(LogDataSet dataSet) {
            LogValue[] values = new LogValue[dataSet.Values.Length];
            // Every value is wrapped with the flag true and keeps its position in the data set.
            for (int i = 0; i < values.Length; i++) values[i] = new LogValue(dataSet.Values[i], true);
            return new DRAVANOR.Device.LogEntry(values);
        }

        private static DRAVANOR.Device.LogEntry[] CreateLogEntries(LogDataSet[] dataSets) {
            DRAVANOR.Device.LogEntry[] entries = new DRAVANOR.Device.LogEntry[dataSets.Length];
            for (int i = 0; i < entries.Length; i++) entries[i] = CreateLogEntry(dataSets[i]);
            return entries;
        }

        private static DRAVANOR.Device.LogRecord CreateLogRecord(LogRecord record) {
            return new DRAVANOR.Device.LogRecord(CreateLogEntries(record.Entries));
        }

        private static DRAVANOR.Device.LogRecord[] CreateLogRecords(LogEntry entry) {
            DRAVANOR.Device.LogRecord[] records = new DRAVANOR.Device.LogRecord[entry.Records.Length];
            for (int i = 0; i < records.Length; i++) records[i] = CreateLogRecord(entry.Records[i]);
            return records;
        }

        private static StatisticLog CreateLog(LogDataConverter converter, LogEntry entry, Dictionary<byte, LogHeader> logHeadersMap) {
            // Headers follow this entry's own value order. A value ID missing from the map throws
            // KeyNotFoundException.
            LogHeader[] heads = entry.ValueDescrs.Select(val => logHeadersMap[val.ID]).ToArray();
            DRAVANOR.Device.LogRecord[] logRecords = CreateLogRecords(entry);
            // The count passed here is the number of parsed records, cast to uint.
            StatisticLog log = new StatisticLog(entry.Entry.ID, StatIDName(converter, entry),
                (uint)entry.Records.Length);
            // SetData pairs the headers with the converted records after construction.
            log.SetData(heads, logRecords);
            return log;
        }
    }
}
