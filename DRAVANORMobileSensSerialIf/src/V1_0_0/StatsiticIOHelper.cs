/*
 * Reads statistic-specific structures: log descriptors checked against the STAT header, memory
 * info decoded from a message payload, and the statistic counters block.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0 {
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;
    using DRAVANOR.SerialIf;

    using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.Log;


    public static class StatsiticIOHelper {

        /// <summary>
        /// Magic "STAT" with version 1.0.1. This is the header used by the statistic parsing calls
        /// in StatisticFactory, LogFactory and this helper.
        /// </summary>
        public static readonly Header StatHeader = new Header(MagicNumber.FromString("STAT"), new Version(1, 0, 1));

        public static LogDescr ParseLogDescr(Stream stream) {
            return LogIOHelper.ParseLogDescr(stream, StatHeader);
        }

        public static LogMemoryInfo ParseLogMemoryInfo(LogMemory memory, Message message) {
            return ParseLogMemoryInfo(memory, message.Payload);
        }

        /// <summary>
        /// The bytes are decoded by CFSHelpers, and the result is paired with the memory it
        /// describes.
        /// </summary>
        public static LogMemoryInfo ParseLogMemoryInfo(LogMemory memory, Span<byte> data) {
            return new LogMemoryInfo(memory, CFSHelpers.ParseCFSMemoryInfo(data));
        }

        /// <summary>
        /// The stream and reader are disposed when the method returns, after the counters have been
        /// read.
        /// </summary>
        public static Result<StatisticCounters, IString> ToStatisticCounters(this byte[] data) {
            using MemoryStream stream = new MemoryStream(data);
            using BinaryReader reader = new BinaryReader(stream);
            return reader.TryReadStatisticCounters();
        }

        public static Result<StatisticCounters, IString> TryReadStatisticCounters(this BinaryReader reader) {
            Header header = reader.ReadHeader();
            if (!CFSHelpers.HeaderValid(reader.ReadHeader(), header, StatHeader)) return "Invalid Header Version".ToFixedResult<StatisticCounters>();
            // C# evaluates arguments left to right, so the five UInt32 values are taken in stream
            // order, 20 bytes in total.
            return new StatisticCounters(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
        }
    }
}
