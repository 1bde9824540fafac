using System.Globalization;
using System.IO;
using System.Text;

namespace DRAVANOR.Device
{
    /// <summary>
    /// A log read from a device: named columns (<see cref="Headers"/>) and records of entries,
    /// each entry holding one value per column.
    /// </summary>
    public class Log
    {
        public Log(IString name, uint recordCount)
        {
            Name = name;
            RecordCount = recordCount;
        }

        public IString Name { get; }
        public uint RecordCount { get; }
        public LogHeader[] Headers { get; private set; } = [];
        public LogRecord[] Records { get; private set; } = [];

        public void SetData(LogHeader[] headers, LogRecord[] records)
        {
            Headers = headers;
            Records = records;
        }

        public override string ToString() => Name.Value;
    }

    /// <summary>
    /// A log of the device's statistics memory (or long-term log), one per log entry type.
    /// </summary>
    public class StatisticLog : Log
    {
        public StatisticLog(ushort id, IDString name, uint recordCount) : base(name, recordCount)
        {
            ID = id;
        }

        public ushort ID { get; }
    }

    /// <summary>
    /// One record of a log: its entries in order.
    /// </summary>
    public class LogRecord
    {
        public LogRecord(LogEntry[] entries)
        {
            Entries = entries;
        }

        public LogEntry[] Entries { get; }
        public uint EntryCount => (uint)Entries.Length;
    }

    /// <summary>
    /// One entry of a record: one value per column of the log.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(ILogValue[] values)
        {
            Values = values;
        }

        public ILogValue[] Values { get; }

        /// <summary>
        /// Each value as text by the header of its column, in column order.
        /// </summary>
        public (string? Text, LogHeader Header)[] GetStrings(LogHeader[] headers)
            => headers.Zip(Values, (header, value) => (value.GetString(header), header)).ToArray();
    }

    public interface ILogValue
    {
        /// <summary>The raw value as read (number, string or bytes).</summary>
        object Value { get; }

        /// <summary>The value as text by the header of its column; null when invalid.</summary>
        string? GetString(LogHeader header);
    }

    public class LogValue : ILogValue
    {
        public LogValue(object value, bool isValid)
        {
            Value = value;
            IsValid = isValid;
        }

        public object Value { get; }
        public bool IsValid { get; }

        public string? GetString(LogHeader header) => IsValid ? header.FormatValue(Value) : null;

        public override string ToString() => $"{Value}";
    }

    /// <summary>
    /// A column of a log: its name and how its values are shown.
    /// </summary>
    public abstract class LogHeader
    {
        protected LogHeader(IString name)
        {
            Name = name;
        }

        public IString Name { get; }
        public virtual IString Title => Name;

        /// <summary>A value of this column as text.</summary>
        public abstract string FormatValue(object value);

        public override string ToString() => Name.Value;
    }

    /// <summary>
    /// A column of Y2K timestamps (u32 seconds since 2000-01-01 UTC).
    /// </summary>
    public class LogHeaderTimestamp : LogHeader
    {
        public LogHeaderTimestamp(IDString name) : base(name) { }

        public override string FormatValue(object value)
            => Y2KTimeTools.FromY2KTimestamp(Convert.ToUInt32(value)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A column of integers of <see cref="Size"/> bytes, shown scaled by Mul / Div with a unit.
    /// </summary>
    public class LogHeaderInt : LogHeader
    {
        public class Config
        {
            public int Div { get; set; } = 1;
            public int Mul { get; set; } = 1;
            /// <summary>Decimal places shown when Div is not 1.</summary>
            public int Precision { get; set; }
            public bool Hex { get; set; }
            public bool Signed { get; set; }
        }

        public LogHeaderInt(IDString name, string unit, int size, Config config) : base(name)
        {
            Unit = unit;
            Size = size;
            IntConfig = config;
        }

        public string Unit { get; }
        public int Size { get; }
        public Config IntConfig { get; }
        public bool Signed => IntConfig.Signed;

        /// <summary>
        /// The raw <paramref name="value"/> as text: hex with Size*2 digits, or value * Mul / Div
        /// (with Precision decimals when Div is not 1, unless <paramref name="format"/> is given).
        /// </summary>
        public string Format(string? format, long value, IFormatProvider? provider)
        {
            if (IntConfig.Hex)
            {
                ulong mask = Size >= 8 ? ulong.MaxValue : (1UL << (Size * 8)) - 1;
                return "0x" + ((ulong)value & mask).ToString("X" + (Size * 2), provider);
            }

            if (IntConfig.Div == 1)
            { return (value * IntConfig.Mul).ToString(format, provider); }

            double scaled = (double)value * IntConfig.Mul / IntConfig.Div;
            return scaled.ToString(format ?? "F" + IntConfig.Precision, provider);
        }

        public override string FormatValue(object value)
            => Format(null, value is ulong u ? (long)u : Convert.ToInt64(value), CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// A column of byte codes, shown through a map to text.
    /// </summary>
    public class LogHeaderStringMap : LogHeader
    {
        public LogHeaderStringMap(IDString name, Func<byte, string> map) : base(name)
        {
            Map = map;
        }

        public Func<byte, string> Map { get; }

        public override string FormatValue(object value) => Map(Convert.ToByte(value));
    }

    /// <summary>
    /// A column of length-prefixed strings in <see cref="Encoding"/>.
    /// </summary>
    public class LogHeaderLenString : LogHeader
    {
        public LogHeaderLenString(IDString name, Encoding encoding) : base(name)
        {
            Encoding = encoding;
        }

        public Encoding Encoding { get; }

        public override string FormatValue(object value) => value switch
        {
            string s => s,
            byte[] b => Encoding.GetString(b),
            _ => $"{value}",
        };
    }

    /// <summary>
    /// A column of a value id nobody knows: <see cref="Size"/> raw bytes shown as hex.
    /// </summary>
    public class LogHeaderUndef : LogHeader
    {
        public LogHeaderUndef(uint size, uint id) : base($"Undef[0x{id:X2}]".ToFixedString())
        {
            Size = size;
            ID = id;
        }

        public uint Size { get; }
        public uint ID { get; }

        public override string FormatValue(object value) => value is byte[] b ? Convert.ToHexString(b) : $"{value}";
    }

    /// <summary>
    /// Writes statistic logs as CSV files.
    /// </summary>
    public interface IStatisticWriter
    {
        /// <summary>
        /// Writes <paramref name="log"/> to "&lt;name&gt;.csv" in the folder <paramref name="path"/>:
        /// a line of column titles, then one line per entry (values as their headers show them);
        /// a log of several records gets a leading "Record" column.
        /// </summary>
        static void WriteStatFile(string path, StatisticLog log)
        {
            string name = string.Concat(log.Name.Value.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            using StreamWriter writer = new(Path.Combine(path, name + ".csv"), false, Encoding.UTF8);
            WriteStat(writer, log);
        }

        static void WriteStat(TextWriter writer, Log log)
        {
            bool withRecord = log.Records.Length > 1;
            IEnumerable<string> titles = log.Headers.Select(h => h.Title.Value);
            writer.WriteLine(CsvLine(withRecord ? titles.Prepend("Record") : titles));

            for (int r = 0; r < log.Records.Length; r++)
            {
                foreach (LogEntry entry in log.Records[r].Entries)
                {
                    IEnumerable<string> values = entry.GetStrings(log.Headers).Select(t => t.Text ?? "");
                    writer.WriteLine(CsvLine(withRecord ? values.Prepend(r.ToString(CultureInfo.InvariantCulture)) : values));
                }
            }
        }

        private static string CsvLine(IEnumerable<string> fields)
            => string.Join(",", fields.Select(f => f.IndexOfAny([',', '"', '\n', '\r']) >= 0 ? $"\"{f.Replace("\"", "\"\"")}\"" : f));
    }
}
