/*
 * Parses binary recording data into Record objects made of a header, signal descriptors and
 * per-entry byte arrays, and offers helpers that slice those arrays per signal and per axis.
 * GetRecords loops from the stream's starting position, realigns to a 4096-byte block boundary
 * before each record, and calls GetRecord. GetRecord reads the header, signals, signal configs, a
 * skipped word and the entries, in that order, because each section follows the previous one in
 * the stream.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public static class RecordFactory
    {
        private const int MinimumRecordBlockSize = 4096;

        private static readonly Header RecordSync = new Header(MagicNumber.FromString("RECO"), new Version(1, 1, 0));
        private static readonly Header RecordSync_OldVersion = new Header(MagicNumber.FromString("RECO"), new Version(1, 0, 2));
        /// <summary>
        /// Same realignment as the Stream overload, applied to the reader's underlying stream.
        /// </summary>
        private static void FindNextBlock(BinaryReader reader, long startPos)
        {
            FindNextBlock(reader.BaseStream, startPos);
        }

        /// <summary>
        /// Moves the stream forward to the next multiple of MinimumRecordBlockSize counted from
        /// startPos, so each record read starts on a block boundary. For example, with startPos 0
        /// and Position 5000, diff is 904 and the stream moves ahead 3192 bytes to 8192. A position
        /// already on a boundary is left unchanged.
        /// </summary>
        private static void FindNextBlock(Stream stream, long startPos)
        {
            if (stream.Position != startPos)
            {
                // reset to next Block
                var diff = (stream.Position - startPos) % MinimumRecordBlockSize;
                if (diff != 0)
                {
                    stream.Position += MinimumRecordBlockSize - diff;
                }
            }
        }

        public static Record[] GetRecords(string path)
        {
            using (var stream = File.OpenRead(path))
                if (stream != null)
                {
                    return GetRecords(stream);
                }

            return default;
        }
        public static Record[] GetRecords(Stream stream)
        {
            return GetRecords(new BinaryReader(stream));
        }

        /// <summary>
        /// Blocks are measured from the position the reader has on entry, not from the start of the
        /// stream.
        /// </summary>
        public static Record[] GetRecords(BinaryReader reader)
        {
            var startPos = reader.BaseStream.Position;
            var records = new List<Record>();

            while (reader.szData() >= MinimumRecordBlockSize)  // currently its the minimal record size possible.
            {
                FindNextBlock(reader, startPos);

                Record rec = GetRecord(reader);
                // A block whose sync header is not accepted gives a null record, which is left out
                // of the result.
                if (null != rec)
                {
                    records.Add(rec);
                }
            }

            return records.ToArray();
        }

        /// <summary>
        /// Returns null when GetHeader rejects the sync header.
        /// </summary>
        private static Record GetRecord(BinaryReader reader)
        {
            var header = GetHeader(reader);
            if (null != header)
            {
                Signal[] signals = GetSignals(header, reader);
                GetSignalConfigs(signals, reader);
                // Signal configs are followed by one 32-bit word that is read only to advance the
                // stream.
                reader.ReadUInt32();    // unused

                var entries = GetEntries(header, signals, reader);
                return new Record(header, signals, entries);
            }

            return default;
        }

        public static RecordDescr GetHeader(Stream stream)
        {
            // The reader is created with leaveOpen set to true, so disposing it leaves the
            // caller's stream open.
            using (var reader = new BinaryReader(stream, System.Text.Encoding.Default, true))
            {
                return GetHeader(reader);
            }
        }

        /// <summary>
        /// Returns null when szData reports zero or when the sync header is neither
        /// minor-compatible with version 1.1.0 nor equal to version 1.0.2. Fields are read in the
        /// fixed order of the binary layout, so reordering these reads would misread every later
        /// field.
        /// </summary>
        public static RecordDescr GetHeader(BinaryReader reader)
        {
            if (reader.szData() == 0)
            {
                return null;
            }

            Header recordSync = reader.ReadHeader();
            if (RecordSync.CheckCompability(recordSync, Version.CompatibleValueMask.compat_minor)
                || RecordSync_OldVersion.Equals(recordSync))
            {
                uint DefinitionHash = reader.ReadUInt32();
                string Description = reader.ReadZeroTermString(16);
                var Version = reader.ReadVersionExt();
                ushort NumSignals = reader.ReadUInt16();
                ushort RecordFreq_10thHz = reader.ReadUInt16();
                ushort NumberOfEntries = reader.ReadUInt16();
                ushort RecordFreqConfigured_10thHz = reader.ReadUInt16();
                ushort CompensationRecFreq_10thHz = reader.ReadUInt16();
                ushort DeviceType = reader.ReadUInt16();
                ushort DestManufacturer = reader.ReadUInt16();
                bool DevSpecific = false;
                short DevSpecificShortInfo = reader.ReadInt16();

                // DevSpecific is set only when bit 0x0004 of DestManufacturer is clear.
                if ((DestManufacturer & 0x0004) == 0)
                {
                    DevSpecific = true;
                }

                return new RecordDescr(recordSync, DefinitionHash, Description, Version, NumSignals, RecordFreq_10thHz,
                                                 NumberOfEntries, RecordFreqConfigured_10thHz, CompensationRecFreq_10thHz, DeviceType,
                                                 DestManufacturer, DevSpecific, DevSpecificShortInfo);
            }

            return default;
        }

        /// <summary>
        /// Reads one descriptor per signal: a 16-bit value followed by two single bytes.
        /// </summary>
        private static Signal[] GetSignals(RecordDescr header, BinaryReader reader)
        {
            var signals = new Signal[header.NumSignals];
            for (int i = 0; i < header.NumSignals; i++)
            {
                signals[i] = new Signal(reader.ReadUInt16(), reader.ReadByte(), reader.ReadByte());
            }
            return signals;
        }


        private static void GetSignalConfigs(Signal[] signals, BinaryReader reader)
        {
            foreach (var signal in signals)
            {
                signal.ReadRecConfig(reader);
            }
        }

        /// <summary>
        /// Returns entries indexed as [entry][signal]. The entry data is padded to a 4-byte
        /// boundary. For example, one 6-byte signal with 3 entries gives 18 bytes, a remainder of 2
        /// and 2 padding bytes. A further 32-bit word is read after the padding.
        /// </summary>
        private static byte[][][] GetEntries(RecordDescr header, Signal[] signals, BinaryReader reader)
        {
            var blockDataSize = signals.Sum(sig => (int)sig.DataSize) * header.NumberOfEntries;
            uint nullBytes = 0;

            var remain = blockDataSize % sizeof(uint);
            if (remain != 0)
            {
                nullBytes = (uint)(sizeof(uint) - remain);
            }

            byte[][][] entries = new byte[header.NumberOfEntries][][];
            for (int i = 0; i != header.NumberOfEntries; i++)
            {
                entries[i] = new byte[signals.Length][];

                FillEntry(signals, reader, ref entries[i]);
            }

            if (nullBytes != 0)
            {
                reader.ReadBytes((int)nullBytes);   // padding up to the next 32-bit word
            }
            reader.ReadUInt32();    // not checked

            return entries;

        }

        /// <summary>
        /// Converts the tenth-of-hertz record frequency into seconds per entry. For example, 1000
        /// gives 100 Hz and a factor of 0.01. A frequency of 0 gives positive infinity under double
        /// division.
        /// </summary>
        public static double GetTickFactor(this RecordDescr recDescr)
        {
            return 1 / ((double)recDescr.RecordFreq_10thHz / 10);
        }
        
        /// <summary>
        /// Fills data in signal order, reading DataSize bytes for each signal.
        /// </summary>
        private static void FillEntry(Signal[] signals, BinaryReader reader, ref byte[][] data)
        {
            for (int i = 0; i < signals.Length; i++)
            {
                Signal sig = signals[i];
                data[i] = reader.ReadBytes((int)sig.DataSize);
            }
        }
        
        /// <summary>
        /// Collects one signal's byte array from every entry. The arrays are assigned by reference,
        /// so a change to the result also changes entries.
        /// </summary>
        public static byte[][] ExtractNSensorData(this byte[][][] entries, int sensorIdx)
        {
            byte[][] data = new byte[entries.Length][];
            for (long lo = 0; lo < entries.Length; lo++)
            {
                data[lo] = entries[lo][sensorIdx];
            }

            return data;
        }

        /// <summary>
        /// Selects one axis from each entry by passing dataSize and an offset of axisIdx × dataSize
        /// to ExtractSubArray. For example, axis 2 with a dataSize of 2 gives an offset of 4.
        /// </summary>
        public static byte[][] ExtractSensorAxisData(this byte[][] sensorEntries, int axisIdx, int dataSize)
        {
            return sensorEntries.ExtractSubArray(dataSize, axisIdx * dataSize);
        }

        /// <summary>
        /// Same offset calculation as the overload above, with convert passed on to
        /// ExtractSubArray.
        /// </summary>
        public static byte[][] ExtractSensorAxisData(this byte[][] sensorEntries, int axisIdx, int dataSize, System.Func<byte[], byte[]> convert)
        {
            return sensorEntries.ExtractSubArray(dataSize, axisIdx * dataSize, convert);
        }

    }
}
