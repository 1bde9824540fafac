using System;
using System.IO;
using System.Text;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// Helper functions for parsing a MobileSens Record Stream
    /// In contrast to <see cref="RecordFactory"/> this class offers not sensor specif parsing, but general parsing of the parameters of the record stream.
    /// </summary>
    public static class RecordStreamHelpers
    {
        /// <summary>
        /// Parses the record stream from the given file path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Result<(RecordData record, byte[] raw), IString> ParseRecordDataAndRaw(string path)
        {
            using (var file = File.OpenRead(path))
            {
                return ParseRecordDataAndRaw(file);
            }
        }

        /// <summary>
        /// Parses the record stream from the given stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Result<(RecordData record, byte[] raw), IString> ParseRecordDataAndRaw(Stream stream)
        {
            // The reader is opened with leaveOpen true, so disposing it leaves the caller's stream
            // open.
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var pos = reader.BaseStream.Position;
                Result<RecordData, IString> recParseResult = ParseRecordData(reader);
                if (recParseResult.IsError)
                {
                    return Result<(RecordData, byte[]), IString>.FromError(recParseResult.Error);
                }

                // Rewind to where parsing started, so the raw bytes returned cover the whole
                // stream from the header on, not just what follows the records.
                reader.BaseStream.Position = pos;
                // Reads from the rewound position to the end of the stream; it needs a seekable
                // stream, since the position was set back above.
                var rest = reader.ReadBytes();  
                return (recParseResult.Value, rest);
            }
        }

        /// <summary>
        /// Parses the record stream from the given stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Result<RecordData, IString> ParseRecordData(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                return ParseRecordData(reader);
            }
        }

        /// <summary>
        ///  Parses the record stream from the given reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static Result<RecordData, IString> ParseRecordData(this BinaryReader reader)
        {
            Header header = reader.ReadHeader();

            // The header is checked before anything else is read; on a mismatch nothing after it
            // is parsed, and the caller gets an error result, not an exception.
            if (!header.Equals(Sensors.Header))
            {
                return "Invalid Record Stream".ToFixedResult<RecordData>();
            }

            // A stream that ends before what follows the header is as invalid as a wrong header.
            try
            {
                RecordConfig recConf = reader.ReadRecConfig();
                // A single byte gives the sensor count, so a stream can describe at most 255 sensors.
                byte n = reader.ReadByte();

                SensorDescr[] sensors = reader.ReadSensorDescrs(n);

                // The records follow the sensor descriptions directly, so the read order here must
                // match the stream layout.
                Record[] records = RecordFactory.GetRecords(reader);
                return new RecordData(recConf, sensors, records);
            }
            catch (EndOfStreamException)
            {
                return "Invalid Record Stream".ToFixedResult<RecordData>();
            }
        }

        public static Result<SensorDescr[], IString> ParseStreamData(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                return ParseStreamData(reader);
            }
        }

        /// <summary>
        /// Unlike ParseRecordData, this reads no recording config between the header and the sensor
        /// count.
        /// </summary>
        public static Result<SensorDescr[], IString> ParseStreamData(BinaryReader reader)
        {
            Header header = reader.ReadHeader();

            if (!header.Equals(Sensors.Header))
            {
                return "Invalid Record Stream".ToFixedResult<SensorDescr[]>();
            }
            try
            {
                byte n = reader.ReadByte();

                SensorDescr[] ret = reader.ReadSensorDescrs(n);

                return ret; 
            }
            catch (EndOfStreamException)
            {
                return "Invalid Record Stream".ToFixedResult<SensorDescr[]>();
            }
        }

      
    }

    public static class Signed12BitExtensions
    {

        /// <summary>
        /// Reads a little-endian 16-bit word and keeps its low 12 bits as a signed value from -2048
        /// to 2047.
        /// </summary>
        public static short ReadInt12(this BinaryReader reader)
        {
            ushort raw = reader.ReadUInt16();
            // Shifting left by 4 moves bit 11 into the sign bit, and the arithmetic right shift
            // spreads it back down; 0x0FFF becomes -1, 0x0800 becomes -2048, and the top 4 bits
            // are dropped.
            short val = (short)((short)(raw << 4) >> 4);   
            return val;
        }

        /// <summary>
        /// Same decoding as ReadInt12, taken from the first two bytes of the span, low byte first
        /// as BitConverter reads it on little-endian hosts.
        /// </summary>
        public static short ToInt12(Span<byte> data)
        {
            ushort raw = BitConverter.ToUInt16(data);
            short val = (short)((short)(raw << 4) >> 4);
            return val;
        }
    }

}
