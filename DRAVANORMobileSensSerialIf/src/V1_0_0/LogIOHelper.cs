/*
 * Reads a binary log from a stream in two stages: a descriptor, then the data sectors. The
 * descriptor is a CFS header followed by the value and entry descriptions. Sector reading starts
 * at the first valid non-full sector, seeks back to the oldest one, and walks forward until it
 * reaches a sector that is not full. Inside each sector, chunk-aligned entries are tagged by one
 * byte whose high bit marks a record start and whose low seven bits select the entry description.
 * Raw values are grouped per entry ID, split into records at start flags and packed into LogEntry
 * objects, with failures returned as Result errors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Log;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// Helper class for reading DRAVANOR logs.
    /// </summary>
    public static class LogIOHelper
    {
        /// <summary>
        /// mask for log start
        /// </summary>
        const byte LogStartMask = 0x80;
        /// <summary>
        /// mask for log id
        /// </summary>
        const byte LogIDMask = 0x7F;

        /// <summary>
        /// The descriptor is read from the stream first and the entries afterwards from the same
        /// stream, so the two reads must stay in this order.
        /// </summary>
        public static Result<LogData, IString> ParseLog(Stream stream, Header logHeader, LogConverter logConverter)
        {
            return ParseLog(stream, ParseLogDescr(stream, logHeader), logHeader, logConverter);
        }

        /// <summary>
        /// Use this overload when the descriptor is already known. An entry error is passed on
        /// unchanged; on success the entries are paired with the descriptor they were parsed
        /// against.
        /// </summary>
        public static Result<LogData, IString> ParseLog(Stream stream, LogDescr statisticDescr, Header logHeader, LogConverter logConverter)
        {
            var entriesResult = ParseEntries(stream, statisticDescr, logHeader, logConverter);
            if (entriesResult.IsError)
            {
                return Result<LogData, IString>.FromError(entriesResult.Error);
            }
            return new LogData(statisticDescr, entriesResult.Value);
        }

        public static LogDescr ParseLogDescr(Stream stream, Header logHeader)
        {
            // The reader is opened with leaveOpen set to true, so disposing it does not close the
            // stream, which ParseEntries still needs.
            using (var reader = new BinaryReader(stream, System.Text.Encoding.Default, true))
            {
                return ReadLogDescr(reader, logHeader);
            }
        }

        /// <summary>
        /// The layout is fixed: the header first, then NumValues value descriptions, then
        /// NumEntries entry descriptions.
        /// </summary>
        static LogDescr ReadLogDescr(this BinaryReader reader, Header logHeader)
        {
            var header = CFSHelpers.ReadCFSHeader(reader, logHeader);
            var valueDescrs = header.NumValues.Times(() => reader.ReadValueDescr()).ToArray();
            var entryDescrs = header.NumEntries.Times(() => reader.ReadEntryDescr()).ToArray();
            return new LogDescr(header, valueDescrs, entryDescrs);
        }

        /// <summary>
        /// Each value description is two bytes: byte size first, then ID.
        /// </summary>
        static LogValueDescr ReadValueDescr(this BinaryReader reader)
        {
            var byteSize = reader.ReadByte();
            var id = reader.ReadByte();
            return new LogValueDescr(byteSize, id);
        }

        /// <summary>
        /// Entry descriptions have a variable length: 4 bytes plus one value ID byte per value, so
        /// numValues = 3 gives 7 bytes.
        /// </summary>
        static LogEntryDescr ReadEntryDescr(this BinaryReader reader)
        {
            var loggerID = reader.ReadUInt16();
            var numValues = reader.ReadByte();
            var numPages = reader.ReadByte();
            var valueIDs = reader.ReadBytes(numValues);
            return new LogEntryDescr(loggerID, numValues, numPages, valueIDs);
        }

        static Result<LogEntry[], IString> ParseEntries(Stream stream, LogDescr statisticDescr, Header logHeader, LogConverter logConverter)
        {
            stream.AssertSectorSize();
            var dataMap = LogDataMap.FromDescr(statisticDescr);
            // Every described entry ID gets a list before any data is read. Entries with no data
            // then still appear in the result, and the lookups in CreateEntriesValues cannot miss.
            // A duplicate ID in the descriptor makes Dictionary.Add throw.
            var entries = new Dictionary<ushort, List<LogEntryRawLog>>(); // ID -> Values
            using (var disk = new SegmentedStream(stream, stream.szData()))
            {
                disk.GetSectorCount();
                var curSec = disk.GetSectorStream();
                if (!curSec.TryGetFirstValidNotFullSector(logHeader, out curSec))
                {
                    return FixedStringHelpers.ToFixedResult<LogEntry[]>("Can't find valid non full sector");
                }
                // Reading continues from the oldest sector, not from the non-full sector found
                // above.
                curSec = curSec.SeekOldestSector(logHeader);
                foreach (var entry in statisticDescr.Entries)
                {
                    entries.Add(entry.ID, new List<LogEntryRawLog>());
                }
                while (true)
                {
                    // The flag is read before the sector is parsed. A not-full sector is still
                    // parsed and only then ends the loop, so the last, partly written sector is
                    // included.
                    var isNotFull = curSec.ReadIsValidNotFull();
                    var result = ParseSectorEntries(dataMap, entries, curSec, logConverter);
                    if (result.IsError)
                    {
                        return Result<LogEntry[], IString>.FromError(result.Error);
                    }
                    if (isNotFull)
                    {
                        break; // current sector is not full, so we reached the end of valid data
                    }
                    curSec = curSec.GetNextSector();
                }
            }
            return CreateEntriesValues(statisticDescr.Entries, entries, dataMap.Values, logConverter);
        }

        static Result<IString> ParseSectorEntries(LogDataMap dataMap, IReadOnlyDictionary<ushort, List<LogEntryRawLog>> entries, Stream secStream, LogConverter logConverter)
        {
            var dataStreamResult = secStream.GetDataStream();
            if (dataStreamResult.IsError)
            {
                return dataStreamResult;
            }
            using (var dataReader = new BinaryReader(dataStreamResult.Value))
            {
                while (dataReader.szData() > 1) // while there is data left, except CRC8
                {
                    var statStart = dataReader.BaseStream.Position;
                    // The top bit is the record start flag and the low seven bits are the ID: raw
                    // 0x85 gives ID 5 with start set, and 0x05 gives ID 5 without it.
                    var idAndStartRaw = dataReader.ReadByte();
                    var id = (byte)(idAndStartRaw & LogIDMask);
                    var isStart = (idAndStartRaw & LogStartMask) != 0;
                    // The byte ID indexes the data map, while the collected values are stored
                    // under the description's own 16-bit ID.
                    var descr = dataMap.Entries[id];
                    var values = new object[descr.NumValues];
                    for (var v = 0; v < descr.NumValues; v++)
                    {
                        var valueDescrID = descr.Values[v];
                        var valueDescr = dataMap.Values[valueDescrID];
                        values[v] = logConverter.ParseValue(dataReader, valueDescr);
                    }
                    entries[descr.ID].Add(new LogEntryRawLog(id, isStart, values));
                    // Each entry must occupy exactly NumPages chunks after alignment. With
                    // NumPages = 2, the aligned distance from statStart must be two chunk sizes,
                    // and integer division accepts nothing else.
                    dataReader.AlignChunk();
                    // check that we are at the end of the chunk
                    if ((dataReader.BaseStream.Position - statStart) / CFSHelpers.GetChunkSize() != descr.NumPages) // too less data in entry
                    {
                        return FixedStringHelpers.ToFixedResult("Invalid Stream(Invalid Chunk size)");
                    }
                }
                return Result<IString>.Ok;
            }
        }

        /// <summary>
        /// A new record begins at each start flag. For example, flags start, -, start, -, - give
        /// records of 2 and 3 data sets. Leading entries without a start flag form the first
        /// record, and empty input yields an empty array.
        /// </summary>
        static LogRecord[] SplitRecords(List<LogEntryRawLog> entries)
        {
            var returnValue = new List<LogRecord>();
            var currentRecord = new List<LogDataSet>();
            foreach (var entry in entries)
            {
                if (entry.IsStart && currentRecord.Count > 0)
                {
                    returnValue.Add(new LogRecord(currentRecord.ToArray()));
                    currentRecord = new List<LogDataSet>();
                }
                currentRecord.Add(new LogDataSet(entry.values));
            }
            if (currentRecord.Count > 0)
            {
                returnValue.Add(new LogRecord(currentRecord.ToArray()));
            }
            return returnValue.ToArray();
        }

        static LogEntry CreateEntryValues(LogEntryDescr descr, List<LogEntryRawLog> values, IReadOnlyDictionary<byte, LogValueDescr> valueDescrMap, LogConverter converter)
        {
            // Value descriptions are resolved in the order the entry lists its value IDs.
            var valueDescrs = descr.Values.Select(id => valueDescrMap[id]).ToArray();
            var splitValues = SplitRecords(values);
            var name = converter.Name(descr);
            return new LogEntry(descr, valueDescrs, splitValues, name);
        }

        /// <summary>
        /// The output follows the descriptor's entry order, not the order in which data was read.
        /// </summary>
        static LogEntry[] CreateEntriesValues(LogEntryDescr[] entryDescrs, IReadOnlyDictionary<ushort, List<LogEntryRawLog>> entriesValues, IReadOnlyDictionary<byte, LogValueDescr> valueDescrMap, LogConverter converter)
        {
            var returnValue = new LogEntry[entryDescrs.Length];
            for (var i = 0; i < returnValue.Length; i++)
            {
                var descr = entryDescrs[i];
                returnValue[i] = CreateEntryValues(descr, entriesValues[descr.ID], valueDescrMap, converter);
            }
            return returnValue;
        }
    }
}
