/*
 * Wraps an FTDI D2XX device as a serial port. OpenAsync opens the device named by the handle's
 * serial number and sets baud rate, framing, flow control, timeouts and buffers. After that, the
 * read, write, modem-line and purge methods act on the shared driver instance. A
 * CancellationTokenSource created on open is linked into each read and write and cancelled on
 * close, so polling loops stop when the port closes. Async methods run their synchronous versions
 * on the thread pool, and results carry either a value or an int error code, -1 or the raw driver
 * status.
 */
using System;
using DRAVANOR.SerialIf.FTDI.D2XX;
using System.Threading;
using System.Threading.Tasks;
using OS = DRAVANOR.SerialIf.FTDI.D2XX.FTDI;
using DRAVANOR.Logging;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf.FTDI
{
  public class SerialIf_HAL : ISerialIf_HAL, IDisposable, IAsyncDisposable, IEquatable<ISerialIf_HAL>, IEquatable<ISerialIf_HAL_Handle>, IEquatable<SerialIf_HAL>, IEquatable<FTDI_Handle>
  {
    private FTDI_Handle? _Handle;
    /// <summary>
    /// The driver object comes from the shared Instance. The port is opened on it by OpenAsync and
    /// closed on it by Close, CloseAsync and disposal.
    /// </summary>
    private OS ftdi = OS.Instance;
    /// <summary>
    /// Null until the first successful OpenAsync, and Read, ReadCheckCTS and Write skip the device
    /// while it is null.
    /// </summary>
    private CancellationTokenSource? cts;
    public OS FTDI => ftdi;
    public FTDI_Handle? Handle => _Handle;
    /// <summary>
    /// Both fall back to an empty string when there is no handle, for example after disposal.
    /// </summary>
    public string? Title => Handle?.Title ?? "";
    public string? SerialNumber => Handle?.SerialNumber ?? "";
    public SerialIf_HAL(FTDI_Handle handle)
    {
      _Handle = handle;
    }

    /// <summary>
    /// Each converter maps an interface enum to the driver's value and throws ArgumentException for
    /// any value it does not list.
    /// </summary>
    private static byte ToDataBits(DataBits dataBits)
    {
      switch (dataBits)
      {
        case DataBits.Eight:
          return 8;
        case DataBits.Seven:
          return 7;
        default:
          throw new ArgumentException("Invalid enum valaue " + Enum.GetName(dataBits) + " for DataBits");
      }
    }

    private static byte ToStopBits(StopBits stopBits)
    {
      switch (stopBits)
      {
        case StopBits.One:
          return OS.FT_STOP_BITS.FT_STOP_BITS_1;
        case StopBits.Two:
          return OS.FT_STOP_BITS.FT_STOP_BITS_2;
        default:
          throw new ArgumentException("Invalid enum valaue " + Enum.GetName(stopBits) + " for StopBits");
      }
    }
    private static byte ToParity(Parity parity)
    {
      switch (parity)
      {
        case Parity.None:
          return OS.FT_PARITY.FT_PARITY_NONE;
        case Parity.Odd:
          return OS.FT_PARITY.FT_PARITY_ODD;
        case Parity.Even:
          return OS.FT_PARITY.FT_PARITY_EVEN;
        case Parity.Mark:
          return OS.FT_PARITY.FT_PARITY_MARK;
        case Parity.Space:
          return OS.FT_PARITY.FT_PARITY_SPACE;
        default:
          throw new ArgumentException("Invalid enum valaue " + Enum.GetName(parity) + " for Parity");
      }
    }
    /// <summary>
    /// Returns the D2XX flow-control masks. None maps to 0, so no handshake is enabled.
    /// </summary>
    private static ushort ToFlowControl(FlowControl flowControl)
    {
      switch (flowControl)
      {
        case FlowControl.None:
          return 0x0000;
        case FlowControl.RTS_CTS:
          return 0x0100;
        case FlowControl.DTR_DSR:
          return 0x0200;
        case FlowControl.XON_XOFF:
          return 0x0400;
        default:
          throw new ArgumentException("Invalid enum valaue " + Enum.GetName(flowControl) + " for FlowControl");
      }
    }

    public async Task<Result<int>> OpenAsync(uint baudrate, DataBits dataBits, Parity parity, StopBits stopBits, FlowControl flowControl)
    {
      if (ftdi == null || Handle == null) {
        return -1;
      }

      // The device is looked up by the serial number stored in the handle.
      var err = ftdi.OpenBySerialNumber(Handle.SerialNumber);
      if (err != OS.FT_STATUS.FT_OK) {
        Logger.WriteLine(MessageType.Error, $"Failed to open Handle by Serial {Extensions.GetErrorMessage(err)}");
        return -1;
      }
      // The statuses are OR-ed together so that the single check after these five calls sees a
      // failure in any of them.
      err |= ftdi.SetBaudRate(baudrate);
      err |= ftdi.SetDataCharacteristics(ToDataBits(dataBits), ToStopBits(stopBits), ToParity(parity));
      // 0x11 and 0x13 are the standard XON and XOFF characters.
      err |= ftdi.SetFlowControl(ToFlowControl(flowControl), 0x11, 0x13);
      // Read timeout 50 ms and write timeout 2000 ms. The short read timeout makes each driver
      // read return often, so the read loops can check for cancellation.
      err |= ftdi.SetTimeouts(50, 2000);
      err |= ftdi.Purge(OS.FT_PURGE.FT_PURGE_RX | OS.FT_PURGE.FT_PURGE_TX);
      if (err != OS.FT_STATUS.FT_OK) {
        Logger.WriteLine(MessageType.Error, $"Failed to setup device ({Extensions.GetErrorMessage(err)})");
        // On a setup failure the device is closed again, so a later OpenAsync starts from a closed
        // port.
        var res = await CloseAsync();
        if (res.IsError) {
          Logger.WriteLine(MessageType.Warning, $"Failed to close device after setup error ({Extensions.GetErrorMessage(err)})");
        }
        return -1;
      }
      // Created only after the whole setup succeeds. Its token is the one Close and CloseAsync
      // cancel.
      cts = new CancellationTokenSource();
      return Result<int>.Ok;
    }
    /// <summary>
    /// Lets the compiler treat ftdi as non-null inside blocks guarded by IsOpen.
    /// </summary>
    [MemberNotNullWhen(true, nameof(ftdi))]
    public bool IsOpen => ftdi?.IsOpen ?? false;
    public Task<Result<int>> CloseAsync()
    {
      if (!IsOpen) {
        return Task.FromResult(Result<int>.Ok);
      }
      // Cancelling cts ends reads and writes that hold the linked token. When the port is already
      // closed, Ok is returned without touching the device.
      var v = ftdi?.Close();
      cts?.Cancel();
      return Task.FromResult<Result<int>>(v == OS.FT_STATUS.FT_OK ? Result<int>.Ok : -1);
    }

    public Result<int> Close()
    {
      if (!IsOpen) {
        return Result<int>.Ok;
      }
      var v = ftdi?.Close();
      cts?.Cancel();
      if (v != OS.FT_STATUS.FT_OK) {
        return -1;
      }
      return Result<int>.Ok;
    }
    /// <summary>
    /// Polls the driver until a byte arrives, either token is cancelled, or the port closes. Each
    /// read fills the buffer from its start, and the loop stops at the first nonzero count, so the
    /// result is that count. It is 0 when the port is not open or the token was already cancelled.
    /// A driver failure returns the raw status as the error.
    /// </summary>
    public Result<uint, int> Read(Span<byte> buffer, CancellationToken token)
    {
      uint buflen = 0;
      uint length = 0;
      if (IsOpen && cts != null && !token.IsCancellationRequested) {
        using var cts2 = CancellationTokenSource.CreateLinkedTokenSource(token, cts.Token);
        while (IsOpen) {
          var err = ftdi.Read(buffer, ref buflen);
          if (err != OS.FT_STATUS.FT_OK) {
            return (int)err;
          }
          length += buflen;
          if ((cts2.Token.IsCancellationRequested || (buflen != 0))) {
            break;
          }
        }
      }
      return Result<uint, int>.FromResult(length);
    }
    public Result<uint, int> ReadCheckCTS(Span<byte> buffer, CancellationToken token)
    {
      uint buflen = 0;
      uint length = 0;
      bool ctsQuery = false;
      Stopwatch timer = new();
      if (IsOpen && cts != null) {
        using var cts2 = CancellationTokenSource.CreateLinkedTokenSource(token, cts.Token);
        // Returns -1 once CTS has been continuously not Asserted for 500 ms with no data. A failed
        // CTS query counts as not Asserted. Unlike Read, a token already cancelled still allows one
        // read.
        while (IsOpen) {
          var err = ftdi.Read(buffer, ref buflen);
          if (err != OS.FT_STATUS.FT_OK) {
            return -1;
          }
          length += buflen;
          if (cts2.Token.IsCancellationRequested || buflen != 0) {
            break;
          }
          // CTS is queried only after an empty read. With the 50 ms read timeout, the 500 ms limit
          // spans about ten polls.
          Result<CTSState, int> cTSGet = CTSGet();
          if (cTSGet.IsOk && cTSGet.Value == CTSState.Asserted) {
            ctsQuery = false;
          }
          else {
            if (ctsQuery) {
              if (timer.ElapsedMilliseconds >= 500) {
                return -1;
              }
            }
            else {
              ctsQuery = true;
              timer.Restart();
            }
          }
        }
      }
      return Result<uint, int>.FromResult(length);
    }
    /// <summary>
    /// Makes one driver write with no retry and returns the number of bytes written. Zero bytes
    /// written is an error only when cancellation was requested. When the port is not open, it
    /// returns 0.
    /// </summary>
    public Result<uint, int> Write(ReadOnlySpan<byte> buffer, CancellationToken token)
    {
      uint buflen = 0;
      if (IsOpen && cts != null) {
        using var cts2 = CancellationTokenSource.CreateLinkedTokenSource(token, cts.Token);
        var err = ftdi.Write(buffer, ref buflen);
        if (err != OS.FT_STATUS.FT_OK) {
          return -1;
        }
        if (buflen == 0) {
          if (cts2.Token.IsCancellationRequested) {
            return -1;
          }
        }
      }
      return Result<uint, int>.FromResult(buflen);
    }
    public Task<Result<uint, int>> ReadAsync(Memory<byte> buffer, CancellationToken token)
    {
      // The span is taken inside the lambda because a Span cannot be captured by it.
      return Task.Run(() => Read(buffer.Span, token));
    }
    public Task<Result<uint, int>> ReadCheckCTSAsync(Memory<byte> buffer, CancellationToken token)
    {
      return Task.Run(() => ReadCheckCTS(buffer.Span, token));
    }

    public Task<Result<uint, int>> WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken token)
    {
      return Task.Run(() => Write(buffer.Span, token));
    }

    bool IEquatable<ISerialIf_HAL>.Equals(ISerialIf_HAL? other)
    {
      return Equals(other as SerialIf_HAL);
    }
    /// <summary>
    /// Runs a driver call and turns a non-OK status into its numeric code. After disposal ftdi is
    /// null, and every call returns -1.
    /// </summary>
    private Result<int> FTDIExec(Func<OS, OS.FT_STATUS> func)
    {
      if (ftdi == null) {
        return -1;
      }
      OS.FT_STATUS res = func(ftdi);
      if (res != OS.FT_STATUS.FT_OK) {
        return (int)res;
      }
      return Result<int>.Ok;
    }
    public Result<int> RTSDeassert()
    {
      return FTDIExec(ftdi => ftdi.SetRTS(false));
    }

    public Result<int> RTSAssert()
    {
      return FTDIExec(ftdi => ftdi.SetRTS(true));
    }

    public Result<int> DTRDeassert()
    {
      return FTDIExec(ftdi => ftdi.SetDTR(false));
    }

    public Result<int> DTRAssert()
    {
      return FTDIExec(ftdi => ftdi.SetDTR(true));
    }

    public Task<Result<int>> RTSDeassertAsync()
    {
      return Task.Run(RTSDeassert);
    }

    public Task<Result<int>> RTSAssertAsync()
    {
      return Task.Run(RTSAssert);
    }

    public Result<CTSState, int> CTSGet()
    {
      byte modemStatus = 0;
      // The lambda runs inside FTDIExec before modemStatus is tested, so the value it writes
      // through ref is the one checked below.
      var res = FTDIExec(ftdi => ftdi.GetModemStatus(ref modemStatus));
      if (res.IsError) {
        return (int)res.Error;
      }
      // Bit 0x10 of the modem status is the CTS line. A set bit is reported as Asserted and a
      // clear bit as Deasserted.
      var status = (modemStatus & 16) == 16;
      return status ? CTSState.Asserted : CTSState.Deasserted;
    }

    public Task<Result<CTSState, int>> CTSGetAsync()
    {
      return Task.Run(CTSGet);
    }
    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
    public async ValueTask DisposeAsync()
    {
      await DisposeAsyncCore();
      Dispose(disposing: false);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing true, the port is closed and the handle disposed. Either way both fields are
    /// cleared, so later calls see a closed port and FTDIExec returns -1.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing) {
        ftdi?.Close();
        Handle?.Dispose();
      }
      ftdi = null;
      _Handle = null;
    }

    /// <summary>
    /// Does nothing once Handle is null, so after an earlier Dispose only the field clearing in
    /// Dispose(false) runs.
    /// </summary>
    protected virtual async ValueTask DisposeAsyncCore()
    {
      if (Handle != null) {
        await CloseAsync();
        ftdi?.Close();
        await Handle.DisposeAsync().ConfigureAwait(false);
        ftdi = null;
        _Handle = null;
      }
    }

    /// <summary>
    /// Clears the driver's receive and transmit buffers, then drains bytes still arriving for up to
    /// 500 ms, stopping at the first empty read or error. If a device keeps streaming, Read keeps
    /// returning data until the 500 ms token cancels. After that Read returns 0 at once and the
    /// loop ends. A failed drain read still reports Ok.
    /// </summary>
    public Result<int> Purge()
    {
      var res = FTDIExec(ftdi => ftdi.Purge(OS.FT_PURGE.FT_PURGE_RX | OS.FT_PURGE.FT_PURGE_TX));
      if (res.IsError) {
        return res;
      }
      byte[] rxbuffer = new byte[1024];
      // This local source hides the field, so the 500 ms limit does not cancel the port's own
      // token.
      CancellationTokenSource cts = new();
      cts.CancelAfter(500);
      while (true) {
        var v = Read(rxbuffer, cts.Token);
        if (v.IsError || v.Value == 0) {
          break;
        }
        Logger.WriteLine(MessageType.Debug, $"purge read {v.Value} bytes");
      }
      return Result<int>.Ok;
    }

    public Task<Result<int>> PurgeAsync()
    {
      return Task.Run(Purge);
    }

    /// <summary>
    /// Two instances are equal only when both have non-null handles that compare equal. A disposed
    /// instance equals nothing, and its hash code is 0.
    /// </summary>
    public bool Equals(SerialIf_HAL? other)
    {
      return Handle != null && other != null && Handle.Equals(other.Handle);
    }
    public override bool Equals(object? obj)
    {
      return Equals(obj as SerialIf_HAL);
    }
    public bool Equals(ISerialIf_HAL_Handle? other)
    {
      // The cast hands the decision to the handle's object Equals, so the result depends on how
      // FTDI_Handle compares with other handle types.
      return Handle?.Equals((object?)other) ?? false;
    }
    public override int GetHashCode()
    {
      return Handle?.GetHashCode() ?? 0;
    }

    public bool Equals(FTDI_Handle? other)
    {
      return Handle?.Equals(other) ?? false;
    }

  }

}
