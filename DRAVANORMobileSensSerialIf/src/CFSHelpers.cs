/*
 * Reads a sensor's circular flash storage, which is split into 32768-byte sectors. Each sector
 * holds a header page, then an index page that begins with a control byte and continues with a
 * chunk bitmap, then the data region. Sector searches start at one sector, check its header and
 * control byte, and step on, wrapping to the stream's start, until they come back to where they
 * began. A successful header check also stores that sector's chunk size in the shared static
 * chunkSize. A search should therefore run before GetDataStream, AlignChunk or GetChunkSize rely
 * on that value.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf;

public static class CFSHelpers {
    /// <summary>
    /// Shared by all callers and overwritten by each successful header check; starts at 16.
    /// </summary>
    static uint chunkSize = 16;
    private const uint bitsPerByte = 8;

    private const uint sectorSize = 1024 * 32;
    private const uint pageSize = 256;
    private const uint indexOffset = pageSize * 1;

    /// <summary>
    /// Bit positions in a sector's control byte, where a cleared bit sets the flag: 0b11111110 is
    /// valid and not full, and 0b11111100 is valid and full.
    /// </summary>
    private const uint indexCtrlNotValidPos = 0;
    private const uint indexCtrlNotFull = 1;
    private const uint indexCtrlNotDeleted = 2;

    private const uint chunkSizeDefault = 16;

    static readonly Header CfsHeader = new(MagicNumber.FromString("CFSY"),
        new(1, 0, 0));

    /// <summary>
    /// For chunk size 16: 32768/16 = 2048 chunks, and 2048/8 = 256 bitmap bytes, one page. Data
    /// then starts at 256 + 256 = 512, and the first 512/16/8 = 4 bitmap bytes cover the header and
    /// index chunks themselves.
    /// </summary>
    static uint getIndexSize(uint chunkSize) => (sectorSize / chunkSize / bitsPerByte).Align(pageSize);
    static uint getDataOffset(uint chunkSize) => getIndexSize(chunkSize) + pageSize;
    static uint getIndexCtrlBytesLen(uint chunkSize) => getDataOffset(chunkSize) / chunkSize / bitsPerByte;

    /// <summary>
    /// Parse a CFS memory information structure from a message.
    /// </summary>
    /// <param name="message">The incoming message from the sensor.</param>
    /// <returns>The parsed CFS information as a <see cref="CFSMemoryInfo"/> structure.</returns>
    public static CFSMemoryInfo ParseCFSMemoryInfo(Message message) => ParseCFSMemoryInfo(message.Payload);

    /// <summary>
    /// Parse a CFS memory information structure from a byte span.
    /// </summary>
    /// <param name="data">The byte span to parse the information from.</param>
    /// <returns>The parsed CFS information as a <see cref="CFSMemoryInfo"/> structure.</returns>
    public static CFSMemoryInfo ParseCFSMemoryInfo(Span<byte> data) {
        // Three 32-bit values at offsets 0, 4 and 8 in the machine's byte order; a span shorter
        // than 12 bytes throws.
        var indexSize = BitConverter.ToUInt32(data);
        var memSize = BitConverter.ToUInt32(data[4..]);
        var dataSize = BitConverter.ToUInt32(data[8..]);

        return new(indexSize, memSize, dataSize);
    }

    public static uint GetChunkSize() => chunkSize;

    public static SegmentedStream GetNextSector(this SegmentedStream sec_stream) {
        // The sector is moved to its end before the underlying stream is taken, so the next sector
        // begins where this one ends.
        sec_stream.Position = sec_stream.Length;

        var cur_stream = sec_stream.TakeStream() ??
            throw new Exception("Sec Steam was closed already");

        // When nothing is left after this sector, the walk wraps to the first sector.
        if (cur_stream.szData() == 0) {
            cur_stream.Position = 0;
        }

        return new(cur_stream, sectorSize);
    }

    public static SegmentedStream GetSectorStream(this Stream stream) => new(stream, sectorSize);
    /// <summary>
    /// Integer division drops a trailing partial sector, so 100000 bytes give 3 sectors.
    /// </summary>
    public static uint GetSectorCount(this Stream stream) => (uint)stream.Length / sectorSize;

    private static byte ReadIndexCtrlByte(Stream stream) {
        // Reads two bytes but returns only the first, so the stream advances by two.
        Span<byte> bytes = new byte[2] { 0, 0 };
        stream.Read(bytes);

        return bytes[0];
    }

    private static byte PeekIndexCtrlByte(Stream stream) {
        var lastPos = stream.Position;
        // The control byte is read one page after the current position, and the position is
        // restored afterwards.
        stream.Position += pageSize;
        var ctrl = ReadIndexCtrlByte(stream);

        stream.Position = lastPos;
        return ctrl;
    }

    public static bool ReadIsValidNotFull(this Stream stream) {
        var lastPos = stream.Position;

        stream.Position += pageSize;

        var ctrl = ReadIndexCtrlByte(stream);

        stream.Position = lastPos;
        return ctrl == 0b11111110;
    }

    /// <summary>
    /// The CFS header must equal "CFSY" 1.0.0 exactly, while the data header only needs a
    /// compatible major version and revision.
    /// </summary>
    public static bool HeaderValid(Header cfsHeader, Header dataHeaderRead, Header dataHeader) =>
        cfsHeader.Equals(CfsHeader) && dataHeader.CheckCompability(dataHeaderRead, Version.CompatibleValueMask.Major | Version.CompatibleValueMask.Revision);

    private static bool CheckHeaderIsValid(Stream stream, Header dataHeader) {
        var binaryReader = new BinaryReader(stream);
        var start = stream.Position;

        // Layout: data header, then CFS header, then a 32-bit chunk size.
        Header dataHeaderRead = new(binaryReader.ReadMagicNumber(4), binaryReader.ReadVersion());
        Header cfsHeader = new(binaryReader.ReadMagicNumber(4), binaryReader.ReadVersion());

        var chunkSize = binaryReader.ReadUInt32();

        // The data header comes first, then the CFS header with the fixed magic "CFSY".
        var valid = HeaderValid(cfsHeader, dataHeaderRead, dataHeader);

        if (valid) {
            // A value of all ones means no chunk size was written, so the default 16 is used. An
            // invalid header leaves the previous value in place.
            if (uint.MaxValue != chunkSize) {
                CFSHelpers.chunkSize = chunkSize;
            }
            else {
                CFSHelpers.chunkSize = chunkSizeDefault;
            }
        }

        // Restored so the caller's sector stream still points at the header.
        stream.Position = start;

        return valid;
    }

    /// <summary>
    /// Checks the starting sector first, then each following sector until StartPosition equals the
    /// start again. On failure, curSec ends back at the starting sector.
    /// </summary>
    private static bool TryGetFirstSector(SegmentedStream secStream,
                                          Header dataHeader,
                                          out SegmentedStream curSec,
                                          Func<byte, bool> predicate) {
        var start = secStream.StartPosition;
        curSec = secStream;

        var valid = CheckHeaderIsValid(curSec, dataHeader);
        var ctrlByte = PeekIndexCtrlByte(curSec);

        if (predicate(ctrlByte) && valid) {
            return true;
        }

        curSec = CFSHelpers.GetNextSector(curSec);

        while (start != curSec.StartPosition) {
            valid = CheckHeaderIsValid(curSec, dataHeader);
            ctrlByte = PeekIndexCtrlByte(curSec);

            if (predicate(ctrlByte) && valid) {
                return true;
            }

            curSec = CFSHelpers.GetNextSector(curSec);
        }

        return false;
    }

    public static bool TryGetFirstValidNotFullSector(this SegmentedStream secStream, Header dataHeader, out SegmentedStream curSec) => TryGetFirstSector(secStream, dataHeader, out curSec, ctrlByte => ctrlByte == 0b11111110);

    public static SegmentedStream SeekOldestSector(this SegmentedStream secStream, Header dataHeader) {
        // The search result is ignored, so when no valid, full sector exists the starting sector
        // is returned.
        TryGetFirstSector(secStream, dataHeader, out secStream, ctrlByte => ctrlByte == 0b11111100);
        return secStream;
    }

    /// <summary>
    /// Skips the header page and the control bytes that cover the header and index chunks, which is
    /// position 260 for chunk size 16.
    /// </summary>
    static Stream GetChunkStream(Stream sectorStream, uint chunkSize) {
        // currently for Data stream only
        if (sectorStream.Position != 256 + getIndexCtrlBytesLen(chunkSize))
            sectorStream.Position = 256 + getIndexCtrlBytesLen(chunkSize);

        return new SegmentedStream(sectorStream, getIndexSize(chunkSize) - getIndexCtrlBytesLen(chunkSize));
    }

    public static Result<Stream, IString> GetDataStream(this Stream sectorStream) {
        var index = GetChunkStream(sectorStream, chunkSize);

        uint chunkMultiplier = 0;

        // Counts used chunks from the bitmap. Each 0x00 byte adds 8, and the first byte with set
        // bits adds its trailing zero count and ends the scan; 0xFF ends it at once. Example:
        // bytes 00 00 F0 give 8 + 8 + 4 = 20 chunks, which is 320 bytes at chunk size 16.
        while (index.szData() >= 1) {
            var readByte = (byte)sectorStream.ReadByte();

            if (0b11111111 == readByte) {
                break;
            }

            if (0 == readByte) {
                chunkMultiplier += bitsPerByte;
            }
            else {
                chunkMultiplier += (uint)(BitOperations.TrailingZeroCount(readByte));
                break;
            }
        }

        // Moving the index to its end and closing it is expected to leave sectorStream at the data
        // offset, and the next check requires that.
        index.Position = index.Length;
        index.Close();

        if (sectorStream.Position != getDataOffset(chunkSize)) {
            return
                FixedStringHelpers.ToFixedResult<Stream>("Invalid Data Stream(Chunk Size incorrect)");
        }

        // The used chunks must fit in the part of the sector that remains after the data offset.
        if (chunkMultiplier * chunkSize > sectorStream.szData()) {
            return
                FixedStringHelpers.ToFixedResult<Stream>("Invalid Data Stream(Chunk to large for Sector)");
        }

        // The returned stream covers only the used chunks.
        return new SegmentedStream(sectorStream, chunkMultiplier * chunkSize);
    }

    /// <summary>
    /// Uses the chunk size stored by the last successful header check.
    /// </summary>
    public static void AlignChunk(this Stream stream) => stream.Align(chunkSize);
    public static void AlignChunk(this BinaryReader reader) => AlignChunk(reader.BaseStream);

    [Conditional("DEBUG")]
    public static void AssertSectorSize(this Stream stream) => Debug.Assert(stream.Length >= sectorSize);

    public static CFSHeader ReadCFSHeader(this BinaryReader reader, Header dataHeader) {
        // Unlike CheckHeaderIsValid, this throws IOException on a mismatch and leaves the reader
        // past the headers.
        var dataHeaderRead = reader.ReadHeader();
        var cfsHeader = reader.ReadHeader();

        if (!HeaderValid(cfsHeader, dataHeaderRead, dataHeader))
            throw new IOException("Invalid Header Version");

        return new(dataHeaderRead, cfsHeader, reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt32());
    }
}
