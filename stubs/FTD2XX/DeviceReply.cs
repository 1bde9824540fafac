// Stand-in part: requests and replies of the emulated MobileSens device firmware (behind the FTDI D2XX stand-in),
// the interface between its SerialIf link layer and its command groups.
namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    /// <summary>Error codes the device puts into error replies (0x00..0x0A).</summary>
    public static class DeviceErrors
    {
        public const uint InvalidMsg = 0x00;
        public const uint CRCMismatch = 0x01;
        public const uint ReqIDMismatch = 0x02;
        public const uint InvalidReq = 0x04;
        public const uint NotImplemented = 0x05;
        public const uint Failed = 0x06;
        public const uint InvalidPayload = 0x07;
        public const uint InvalidMode = 0x08;
        public const uint Closed = 0x09;
        public const uint AuthFailed = 0x0A;
    }

    /// <summary>A received request frame that passed the CRC and request-ID checks.</summary>
    public sealed record DeviceRequest(byte Group, byte Sub, ushort Param, byte RequestId, byte[] Payload);

    /// <summary>A command handler of one command group; it may also throw <see cref="DeviceErrorException"/>.</summary>
    public delegate DeviceReply GroupHandler(DeviceRequest request);

    /// <summary>Thrown by a handler (or inside a stream's frame sequence) to answer with an error reply.</summary>
    public sealed class DeviceErrorException(uint code) : Exception($"device error 0x{code:X2}")
    {
        public uint Code { get; } = code;
    }

    /// <summary>What the device sends back for one request.</summary>
    public sealed class DeviceReply
    {
        private DeviceReply() { }

        /// <summary>Error code of an error reply, null for an answer or stream.</summary>
        public uint? ErrorCode { get; private init; }
        public byte[] Payload { get; private init; } = [];
        /// <summary>Param of the answer; null echoes the request's Param.</summary>
        public ushort? Param { get; private init; }
        /// <summary>Payloads of the data frames (Flags = 1) of a stream answer, null for a single answer.</summary>
        public IEnumerable<byte[]>? Frames { get; private init; }
        /// <summary>Error code sent instead of the end frame after the stream's data frames.</summary>
        public uint? StreamEndError { get; private init; }
        /// <summary>Runs after the reply is queued (e.g. the reset of the device after answering Reset).</summary>
        public Action? After { get; private init; }

        public static DeviceReply Answer(byte[]? payload = null, ushort? param = null, Action? after = null)
            => new() { Payload = payload ?? [], Param = param, After = after };

        public static DeviceReply Error(uint code, byte[]? payload = null)
            => new() { ErrorCode = code, Payload = payload ?? [] };

        /// <summary>
        /// Multi-frame answer: one data frame (Flags = 1) per payload, pulled lazily while the host keeps RTS asserted,
        /// then an end frame (Flags = 0, no payload), or the error reply <paramref name="endError"/>.
        /// </summary>
        public static DeviceReply Stream(IEnumerable<byte[]> frames, uint? endError = null)
            => new() { Frames = frames, StreamEndError = endError };
    }
}
