/*
 * Turns LTL log data read from a stream into typed values and StatisticLog objects. LTLFactory
 * builds a LogDataConverter whose callbacks pick a value parser, a display header and an entry
 * name from each descriptor ID. LogIOHelper drives the parsing with the LTL header, and
 * LogFactory.CreateLogs then shapes the parsed LogData. Each value class below ties a byte ID to
 * its reader, its 'L'/'V' handle and its header. IDs without a class fall back to UndefData and
 * UndefEntry.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using DRAVANOR.Device;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.Log;

    /// <summary>
    /// Builds handles for the LTL module by tagging each ID with the module byte 'L' and a group
    /// byte, 'E' for entries and 'V' for values.
    /// </summary>
    public static class LTLIDHandler {

        public const byte Module = (byte)'L';
        public const byte EntryGroup = (byte)'E';
        public const byte ValueGroup = (byte)'V';

        public static UInt32Handle EntryHandle(ushort id) => new UInt32Handle(Module, EntryGroup, id);
        public static UInt32Handle ValueHandle(byte id) => new UInt32Handle(Module, ValueGroup, id);
    }

    public static class LTLFactory {

        public static Result<LogData, IString> ParseLog(Stream stream) {
            return LogIOHelper.ParseLog(stream, LTLIOHelper.LTLHeader, Converter().converter);
        }

        public static Result<StatisticLog[], IString> ParseLTLLogs(this Stream stream) {
            // An empty stream yields an empty log array before any header is read. Stream.Length
            // needs a seekable stream, so other streams throw here.
            if(stream.Length == 0) return Result<StatisticLog[], IString>.FromResult([]);
            // One converter instance serves both the parse and the log building, so both steps
            // resolve IDs through the same callbacks.
            LogDataConverter conv = Converter();
            return LogIOHelper.ParseLog(stream, LTLIOHelper.LTLHeader, conv.converter)
                .OnOk(v => LogFactory.CreateLogs(conv, v));
        }

        private static LogDataConverter Converter() => new LogDataConverter(
            new LogConverter(ParseValue, Name),
            LTLIDHandler.EntryHandle,
            LTLIDHandler.ValueHandle,
            CreateLogHeader);

        /// <summary>
        /// Picks a reader by value ID. Any other ID is handed to UndefData together with the
        /// descriptor's ValueSize.
        /// </summary>
        private static object ParseValue(this BinaryReader reader, LogValueDescr value) {
            return value.ID switch {
                TimestampY2K.ID => TimestampY2K.Parse(reader),
                Temperature.ID => Temperature.Parse(reader),
                _ => UndefData.Parse(reader, value.ValueSize),
            };
        }

        private static LogHeader CreateLogHeader(LogValueDescr valueDescr) {
            return valueDescr.ID switch {
                TimestampY2K.ID => TimestampY2K.LogHeader(),
                Temperature.ID => Temperature.LogHeader(),
                _ => UndefData.LogHeader(valueDescr.ValueSize, valueDescr.ID)
            };
        }

        /// <summary>
        /// Only entry ID 0 has a fixed name here, and UndefEntry names every other ID.
        /// </summary>
        private static string Name(LogEntryDescr descr) {
            return descr.ID switch {
                0 => "Temperature",
                _ => UndefEntry.Name(descr.ID),
            };
        }
    }

    public static class TimestampY2K {
        public const byte ID = 0x00;
        /// <summary>
        /// The timestamp is returned as a raw UInt32, boxed as object.
        /// </summary>
        public static object Parse(BinaryReader reader) => reader.ReadUInt32();
        public static string Name => "DateTime";
        public static UInt32Handle Handle() {
            return LTLIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }

        public static LogHeader LogHeader() => new LogHeaderTimestamp(IDName());
    }

    public static class Temperature {
        public const byte ID = 0x01;
        public static string Name => nameof(Temperature);
        public static UInt32Handle Handle() {
            return LTLIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }
        /// <summary>
        /// Reads a signed little-endian 16-bit value, so raw readings span -32768 to 32767. This
        /// matches Signed = true in the header config.
        /// </summary>
        public static object Parse(BinaryReader reader) => reader.ReadInt16();
        public static LogHeaderInt.Config IntHeaderConfig() {
            return new LogHeaderInt.Config() { Div = 100, Mul = 1, Precision = 1, Hex = false, Signed = true, };
        }
        public static LogHeader LogHeader() => new LogHeaderInt(IDName(), "°C", 2, IntHeaderConfig());
    }
}
