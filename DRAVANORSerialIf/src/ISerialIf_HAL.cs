/*
 * Describes a serial port hardware layer: open with line settings, close, raw reads and writes in
 * sync and async forms, modem line control and purging. Results with one type argument carry only
 * an int error on failure. Reads and writes also return a UInt32 byte count on success. The
 * byte-array overloads are default implementations that slice the array and forward to the Span or
 * Memory members, so an implementer supplies only those. Instances compare for equality with other
 * HAL objects and with handles.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.SerialIf;

public interface ISerialIf_HAL : IDisposable, IAsyncDisposable, IEquatable<ISerialIf_HAL>, IEquatable<ISerialIf_HAL_Handle>
{
    public string Title { get; }
    public string SerialNumber { get; }

    /// <summary>
    /// Takes all line settings in one call; on failure the result carries an int error code.
    /// </summary>
    public Task<Result<int>> OpenAsync(UInt32 Baudrate, DataBits dataBits, Parity parity, StopBits stopBits, FlowControl flowControl);


    public Task<Result<int>> CloseAsync();

    public Result<int> Close();

    /// <summary>
    /// Success carries the byte count as UInt32 and failure an int code. Each synchronous
    /// byte-array Read ends here, and each async one at ReadAsync(Memory).
    /// </summary>
    public Result<UInt32, int> Read(Span<byte> buffer, CancellationToken token);
    public Task<Result<UInt32, int>> ReadAsync(Memory<byte> buffer, CancellationToken token);
    /// <summary>
    /// Slices buffer before forwarding: a 64-byte array with offset 16 and length 32 reads into
    /// bytes 16 through 47. A range past the end makes AsSpan throw ArgumentOutOfRangeException.
    /// </summary>
    public Result<UInt32, int> Read(byte[] buffer, int offset, int length, CancellationToken token) => Read(buffer.AsSpan(offset, length), token);
    public Result<UInt32, int> Read(byte[] buffer, int length, CancellationToken token) => Read(buffer, 0, length, token);
    public Result<UInt32, int> Read(byte[] buffer, CancellationToken token) => Read(buffer, buffer.Length, token);
    public Task<Result<UInt32, int>> ReadAsync(byte[] buffer, int offset, int length, CancellationToken token) => ReadAsync(buffer.AsMemory(offset, length), token);
    public Task<Result<UInt32, int>> ReadAsync(byte[] buffer, int length, CancellationToken token) => ReadAsync(buffer, 0, length, token);
    public Task<Result<UInt32, int>> ReadAsync(byte[] buffer, CancellationToken token) => ReadAsync(buffer, buffer.Length, token);

    /// <summary>
    /// Same overload chain as Read, ending in these two members.
    /// </summary>
    public Result<UInt32, int> ReadCheckCTS(Span<byte> buffer, CancellationToken token);
    public Task<Result<UInt32, int>> ReadCheckCTSAsync(Memory<byte> buffer, CancellationToken token);
    public Result<UInt32, int> ReadCheckCTS(byte[] buffer, int offset, int length, CancellationToken token) => ReadCheckCTS(buffer.AsSpan(offset, length), token);
    public Result<UInt32, int> ReadCheckCTS(byte[] buffer, int length, CancellationToken token) => ReadCheckCTS(buffer, 0, length, token);
    public Result<UInt32, int> ReadCheckCTS(byte[] buffer, CancellationToken token) => ReadCheckCTS(buffer, buffer.Length, token);
    public Task<Result<UInt32, int>> ReadCheckCTSAsync(byte[] buffer, int offset, int length, CancellationToken token) => ReadCheckCTSAsync(buffer.AsMemory(offset, length), token);
    public Task<Result<UInt32, int>> ReadCheckCTSAsync(byte[] buffer, int length, CancellationToken token) => ReadCheckCTSAsync(buffer, 0, length, token);
    public Task<Result<UInt32, int>> ReadCheckCTSAsync(byte[] buffer, CancellationToken token) => ReadCheckCTSAsync(buffer, buffer.Length, token);

    /// <summary>
    /// Write mirrors Read: the array forms slice and forward to the span and memory members, and
    /// success returns the count written.
    /// </summary>
    public Result<UInt32, int> Write(ReadOnlySpan<byte> buffer, CancellationToken token);
    public Task<Result<UInt32, int>> WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken token);
    public Result<UInt32, int> Write(byte[] buffer, int offset, int length, CancellationToken token) => Write(buffer.AsSpan(offset, length), token);
    public Result<UInt32, int> Write(byte[] buffer, int length, CancellationToken token) => Write(buffer, 0, length, token);
    public Result<UInt32, int> Write(byte[] buffer, CancellationToken token) => Write(buffer, buffer.Length, token);
    public Task<Result<UInt32, int>> WriteAsync(byte[] buffer, int offset, int length, CancellationToken token) => WriteAsync(buffer.AsMemory(offset, length), token);
    public Task<Result<UInt32, int>> WriteAsync(byte[] buffer, int length, CancellationToken token) => WriteAsync(buffer, 0, length, token);
    /// <summary>
    /// Accepts a UInt32 length and casts it to int before slicing.
    /// </summary>
    public Task<Result<UInt32, int>> WriteAsync(byte[] buffer, UInt32 length, CancellationToken token) => WriteAsync(buffer, (int)length, token);
    public Task<Result<UInt32, int>> WriteAsync(byte[] buffer, CancellationToken token) => WriteAsync(buffer, buffer.Length, token);

    /// <summary>
    /// Modem line control; only RTS has async forms, while DTR is synchronous only.
    /// </summary>
    public Result<int> RTSDeassert();
    public Result<int> RTSAssert();
    public Result<int> DTRDeassert();
    public Result<int> DTRAssert();

    public Task<Result<int>> RTSDeassertAsync();
    public Task<Result<int>> RTSAssertAsync();
    /// <summary>
    /// Reads the CTS line as a CTSState value or an int error.
    /// </summary>
    public Result<CTSState, int> CTSGet();
    public Task<Result<CTSState, int>> CTSGetAsync();

    public Result<int> Purge();
    public Task<Result<int>> PurgeAsync();

}
