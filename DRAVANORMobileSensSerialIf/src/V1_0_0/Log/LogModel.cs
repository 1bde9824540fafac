using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0.Log
{
    /// <summary>
    /// A value of the log descriptor: its size in bytes and its ID.
    /// </summary>
    public record LogValueDescr(byte ValueSize, byte ID);

    /// <summary>
    /// An entry type of the log descriptor: its ID, the number of its values, the chunks ("pages")
    /// one entry occupies and the value IDs in the order they are stored.
    /// </summary>
    public record LogEntryDescr(ushort ID, byte NumValues, byte NumPages, byte[] Values);

    /// <summary>
    /// The descriptor at the start of a log image.
    /// </summary>
    public record LogDescr(CFSHeader Header, LogValueDescr[] Values, LogEntryDescr[] Entries);

    /// <summary>
    /// A parsed log image: its descriptor and one entry per entry type of the descriptor.
    /// </summary>
    public record LogData(LogDescr Descr, LogEntry[] Entries);

    /// <summary>
    /// One entry as read from the data area: its 7-bit ID, whether it starts a record, its values.
    /// </summary>
    public record LogEntryRawLog(byte ID, bool IsStart, object[] values);

    /// <summary>
    /// All data of one entry type, split into records.
    /// </summary>
    public record LogEntry(LogEntryDescr Entry, LogValueDescr[] ValueDescrs, LogRecord[] Records, string Name)
    {
        public ushort ID => Entry.ID;
    }

    /// <summary>
    /// One record of an entry type: the entries' values from one start flag to the next.
    /// </summary>
    public record LogRecord(LogDataSet[] Entries);

    /// <summary>
    /// The values of one entry, in the order of the entry type's value IDs.
    /// </summary>
    public record LogDataSet(object[] Values);

    /// <summary>
    /// Look-ups over a descriptor: entry types by their 7-bit ID as it stands in the data area
    /// (types of a larger ID cannot occur there), value descriptions by value ID.
    /// </summary>
    public class LogDataMap
    {
        private LogDataMap(IReadOnlyDictionary<byte, LogEntryDescr> entries, IReadOnlyDictionary<byte, LogValueDescr> values)
        {
            Entries = entries;
            Values = values;
        }

        public IReadOnlyDictionary<byte, LogEntryDescr> Entries { get; }
        public IReadOnlyDictionary<byte, LogValueDescr> Values { get; }

        public static LogDataMap FromDescr(LogDescr descr)
        {
            Dictionary<byte, LogEntryDescr> entries = new();
            foreach (LogEntryDescr entry in descr.Entries.Where(e => e.ID <= 0x7F))
            { entries[(byte)entry.ID] = entry; }

            return new LogDataMap(entries, descr.Values.ToDictionary(v => v.ID));
        }
    }

    /// <summary>
    /// How one kind of log reads its values and names its entry types.
    /// </summary>
    public record LogConverter(Func<BinaryReader, LogValueDescr, object> ParseValue, Func<LogEntryDescr, string> Name);
}
