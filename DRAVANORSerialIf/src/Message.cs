using System;
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using DRAVANOR.SerialIf;
using static DRAVANOR.SerialIf.SerialIfProtocol;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    ///     Structure of a message.
    /// </summary>
    public class Message : ICloneable<Message>
    {
        /// This offset describes the cmd and Sub cmds of the message header.
        public const ushort OffsetError = 0;

        /// <summary>
        /// Header layout: Cmd at byte 0, SubCmd at 1, Param at 2 to 3, RequestID at 4, Flags at 5,
        /// payload size at 6 to 7, payload from byte 8.
        /// </summary>
        public const ushort OffsetCmd = 0;
        public const ushort OffsetSubCmd = OffsetCmd + sizeof(byte);
        public const ushort OffsetParam = OffsetSubCmd + sizeof(byte);

        /// <summary>
        ///     Offset of the Request ID
        /// </summary>
        public const ushort OffsetRequestID = OffsetParam + sizeof(ushort);

        /// <summary>
        ///     Offset of the flags
        /// </summary>
        public const ushort OffsetFlags = OffsetRequestID + sizeof(byte);

        /// <summary>
        ///     Offset of the payload size
        /// </summary>
        public const ushort OffsetPayloadSize = OffsetFlags + sizeof(byte);

        /// <summary>
        ///     Offset fo the payload
        /// </summary>
        public const ushort OffsetPayload = OffsetPayloadSize + sizeof(ushort);

        /// <summary>
        ///     Size of the message header.
        /// </summary>
        public const ushort HeaderSize = OffsetPayload;

        /// <summary>
        ///     Size of the CRC.
        /// </summary>
        public const ushort CRC32Length = 4;

        /// <summary>
        ///     Minimum message length.
        ///     Includes a header with no payload.
        /// </summary>
        public const ushort MinLength = HeaderSize + CRC32Length;

        /// <summary>
        /// Payload length is padded up to a multiple of this before the CRC, so the CRC always
        /// starts on a 4-byte boundary.
        /// </summary>
        public const ushort Alignment = 4;

        /// <summary>
        /// Device error codes the protocol handles itself (see <see cref="Errors"/>).
        /// </summary>
        public const uint ErrorCodeInvalidCommandError = Errors.InvalidMsg;
        public const uint ErrorCodeCRCMissmatchError = Errors.CRCMismatch;
        public const uint ErrorCodeReqIDMismatchError = Errors.ReqIDMismatch;

        /// <summary>
        /// Holds header, padded payload and CRC; may be longer than one message when wrapped around
        /// an existing buffer.
        /// </summary>
        public readonly byte[] _Buffer;

        public Span<byte> _Message => _Buffer.AsSpan(0, _Lenght);

        /// <summary>
        /// Length of the valid region of _Buffer; SizePayload checks against it so the padded
        /// message never runs past it.
        /// </summary>
        public readonly ushort _Lenght;

        /// <summary>
        ///     Span to access the whole payload.
        /// </summary>
        public Span<byte> Payload => _Buffer.AsSpan(HeaderSize, SizePayload);

        /// <summary>
        ///     Memory to access the payload.
        /// </summary>
        public Memory<byte> PayloadMemory => _Buffer.AsMemory(HeaderSize, SizePayload);

        /// <summary>
        /// Cmd, SubCmd and Param read as one little-endian uint; an error reply keeps its error
        /// code in the upper three bytes.
        /// </summary>
        private Span<byte> CmdDataSpan => _Buffer.AsSpan(OffsetCmd, 4);

        private Span<byte> ParamSpan => _Buffer.AsSpan(OffsetParam, 2);

        private Span<byte> SizePayloadSpan => _Buffer.AsSpan(OffsetPayloadSize, OffsetPayload - OffsetPayloadSize);

        /// <summary>
        /// Covers header plus padded payload from offset 0; this is exactly the range the CRC is
        /// taken over.
        /// </summary>
        private Span<byte> HeaderPayloadPaddingSpan => _Buffer.AsSpan(OffsetError, (int)PayloadHeaderSize);

        /// <summary>
        /// The CRC directly follows the padded payload, so its position moves whenever SizePayload
        /// changes.
        /// </summary>
        private Span<byte> CRCSpan => _Buffer.AsSpan((int)PayloadHeaderSize, CRC32Length);

        public Span<byte> Data => _Buffer.AsSpan(OffsetCmd, (int)MessageSize);

        public Memory<byte> DataMemory => _Buffer.AsMemory(OffsetCmd, (int)MessageSize);

        public uint CRC
        {
            // BitConverter uses the host byte order, which gives the same little-endian layout as
            // BinaryPrimitives only on little-endian hosts.
            get => BitConverter.ToUInt32(CRCSpan);

            private set => BitConverter.GetBytes(value).CopyTo(CRCSpan);
        }

        public ushort SizePayload
        {
            get => BitConverter.ToUInt16(SizePayloadSpan);
            set
            {
                // Example: a payload of 5 pads to 8, giving 8 + 8 + 4 = 20 bytes, so _Lenght must
                // be at least 20.
                if (MessageHelper.GetMessageDataSize(value) > _Lenght)
                    throw new ArgumentOutOfRangeException(nameof(value), "Padded payload size larger than buffer size");
                BitConverter.GetBytes(value).CopyTo(SizePayloadSpan);
            }
        }

        public byte RequestID
        {
            get => _Buffer[OffsetRequestID];
            internal set => _Buffer[OffsetRequestID] = value;
        }

        public byte Cmd
        {
            get => _Buffer[OffsetCmd];
            private set => _Buffer[OffsetCmd] = value;
        }

        public byte SubCmd
        {
            get => _Buffer[OffsetSubCmd];
            private set => _Buffer[OffsetSubCmd] = value;
        }

        public ushort Param
        {
            get => BitConverter.ToUInt16(ParamSpan);
            private set => BitConverter.GetBytes(value).CopyTo(ParamSpan);
        }

        /// <summary>
        /// Get and set the error code.
        /// Setting the error also sets the command to the Error command.
        /// </summary>
        public uint ErrorCode
        {
            // Drops the low byte (Cmd, which is 0xFF for errors) and keeps the 24-bit error code.
            get => BitConverter.ToUInt32(CmdDataSpan) >> 8;
            // Codes above 24 bits lose their top byte on the shift; the low byte is forced to 0xFF
            // so IsError becomes true.
            internal set => BitConverter.GetBytes((value << 8) | byte.MaxValue).CopyTo(CmdDataSpan);
        }

        public uint CmdCode => BitConverter.ToUInt32(CmdDataSpan);

        public bool IsError => Cmd == byte.MaxValue;
        public byte Flags => _Buffer[OffsetFlags];

        /// <summary>
        /// Has to run after the payload and SizePayload are final, because the covered range
        /// depends on SizePayload.
        /// </summary>
        private uint CalcuateCRC() => SerialIfProtocol.CRC.CalculateCRC(HeaderPayloadPaddingSpan);

        internal void UpdateCRC() => CRC = CalcuateCRC();

        internal bool CheckCRC() => CRC == CalcuateCRC();

        internal Message(byte[] buffer, ushort length)
        {
            _Buffer = buffer;
            _Lenght = length;
        }

        /// <summary>
        /// The whole array is taken as the message, so the array length must not exceed
        /// ushort.MaxValue.
        /// </summary>
        internal Message(byte[] buffer) : this(buffer, (ushort)buffer.Length)
        {
        }

        private Message(byte[] buffer, ushort length, ushort payloadSize) : this(buffer, length)
        {
            // Written only after _Buffer and _Lenght are set, because the setter checks against
            // _Lenght.
            SizePayload = payloadSize;
        }

        private Message(ushort bufferLength, ushort payloadSize) : this(new byte[bufferLength], bufferLength,
            payloadSize)
        {
        }

        /// <summary>
        /// Allocates exactly header, padded payload and CRC, for example 20 bytes for a payload of
        /// 5. Padding bytes stay zero.
        /// </summary>
        private Message(ushort payloadSize) : this(MessageHelper.GetMessageDataSize(payloadSize), payloadSize)
        {
        }

        /// <summary>
        /// Constructs a new message with the given command and payload length.
        /// </summary>
        /// <remarks>
        /// The payload is not initialized and must be filled by the caller.
        /// </remarks>
        public Message(byte cmd, byte subCmd, ushort param, ushort payload_length) : this(payload_length)
        {
            Cmd = cmd;
            SubCmd = subCmd;
            Param = param;
        }

        /// <summary>
        /// Constructs a new message with the specified command code and payload length.
        /// </summary>
        /// <remarks>
        /// This constructor initializes the command data span with the given command code.
        /// The payload is not initialized and must be filled by the caller.
        /// </remarks>
        public Message(uint cmd, ushort payload_length) : this(payload_length)
        {
            // Sets Cmd, SubCmd and Param in one write, with Cmd in the lowest byte.
            BinaryPrimitives.WriteUInt32LittleEndian(CmdDataSpan, cmd);
        }

        /// <summary>
        /// Constructs a new message with the given command and no payload.
        /// </summary>
        public Message(byte cmd, byte subCmd, ushort param) : this(cmd, subCmd, param, 0)
        {
        }

        /// <summary>
        /// Constructs a new message with the given command, subcommand, and no parameters or payload.
        /// </summary>
        public Message(byte cmd, byte subCmd) : this(cmd, subCmd, 0)
        {
        }

        /// <summary>
        /// Lengths above ushort.MaxValue wrap when cast rather than throw.
        /// </summary>
        public Message(byte cmd, byte subCmd, ushort param, uint payload_length) : this(cmd, subCmd, param,
            (ushort)payload_length)
        {
        }

        public Message(byte cmd, byte subCmd, ushort param, int payload_length) : this(cmd, subCmd, param,
            (ushort)payload_length)
        {
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, ushort param, Span<byte> payload) : this((ushort)payload.Length)
        {
            Cmd = cmd;
            SubCmd = subCmd;
            Param = param;

            // Copies into the unpadded payload, so padding bytes stay zero for the CRC.
            payload.CopyTo(Payload);
        }

        /// <summary>
        /// Constructs a new message by reading the payload from a stream.
        /// </summary>
        /// <param name="cmd">The command code.</param>
        /// <param name="subCmd">The sub-command code.</param>
        /// <param name="param">The parameter value.</param>
        /// <param name="stream">The stream to read the payload from.</param>
        /// <param name="length">The length of the payload to read.</param>
        public Message(byte cmd, byte subCmd, ushort param, Stream stream, ushort length) : this(length)
        {
            Cmd = cmd;
            SubCmd = subCmd;
            Param = param;

            // A single Read may return fewer bytes than requested, so read until the payload is full.
            stream.ReadExactly(Payload);
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, Span<byte> payload) : this(cmd, subCmd, 0, payload)
        {
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, ushort param, Memory<byte> payload) : this(cmd, subCmd, param, payload.Span)
        {
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, Memory<byte> payload) : this(cmd, subCmd, payload.Span)
        {
        }

        /// <summary>
        /// Constructs a new message by reading the payload from a stream.
        /// </summary>
        /// <remarks>This constructor initializes the message with the specified command and sub command, and then populates
        /// its payload by reading the specified amount of data from the provided stream.</remarks>
        /// <param name="cmd">The command code.</param>
        /// <param name="subCmd">The sub-command code.</param>
        /// <param name="stream">The stream to read the message payload from. Must not be null and must contain at least the number of
        /// bytes specified by <paramref name="length"/>.</param>
        /// <param name="length">The number of bytes to read from the stream for the message payload.</param>
        public Message(byte cmd, byte subCmd, Stream stream, ushort length) : this(cmd, subCmd, 0, stream, length)
        {
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, ushort param, byte[] payload, int length) : this(cmd, subCmd, param,
            (Span<byte>)payload[..length])
        {
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, byte[] payload, int length) : this(cmd, subCmd, 0, payload, length)
        {
        }

        /// <summary>
        ///     Construct a new message with the given command and payload
        /// </summary>
        /// <param name="payload">Payload to copy.</param>
        public Message(byte cmd, byte subCmd, byte[] payload) : this(cmd, subCmd, payload, payload.Length)
        {
        }

        /// <summary>
        ///     Checks if this message is an answer to the other message.
        /// </summary>
        /// <param name="other">The origin message for which this message is the answer.</param>
        /// <returns>True if this message is the answer to the other message, else false.</returns>
        public bool IsAnswer(Message? other) =>
            other != null && Cmd == other.Cmd && SubCmd == other.SubCmd && RequestID == other.RequestID;

        /// <summary>
        ///     Returns the headers as formated string.
        /// </summary>
        public string FormatHeader()
        {
            if (IsError)
            {
                // Error replies show the code and its text in place of Cmd, SubCmd and Param.
                return $"{ErrorCode:X8}(pl:0x{SizePayload:X4})\"{this.GetError()}[{RequestID};0x{Flags:X2}]\"";
            }

            return $"0x{Cmd:X2}:0x{SubCmd:X2},0x{Param:X4}(pl:0x{SizePayload:X4})[{RequestID};0x{Flags:X2}]";
        }

        /// <summary>
        ///     Clone the message.
        /// </summary>
        /// <returns>A Clone of this message with an independent buffer.</returns>
        public Message Clone() => new(Data.ToArray());

        /// <summary>
        /// Example: SizePayload 5 gives padding 3 and a padded length of 8.
        /// </summary>
        public uint PayloadPadding => MemoryAlignment.CalcPadding(SizePayload, 4);

        public uint PayloadPaddedLength => (uint)(SizePayload + PayloadPadding);

        public uint PayloadHeaderSize => HeaderSize + PayloadPaddedLength;

        public uint MessageSize => PayloadHeaderSize + CRC32Length;
    }
}
