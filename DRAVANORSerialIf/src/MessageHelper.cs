/*
 * Helpers that check replies and that size and CRC-check raw message bytes before a Message wraps
 * them. The Span overloads take the payload size from the header in the data itself, pad it to
 * Alignment, add the 8-byte header, and find the 4-byte CRC right after; the WithMessageDataSize
 * variants start from the total length including CRC.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using DRAVANOR.SerialIf;
using static DRAVANOR.SerialIf.SerialIfProtocol;

namespace DRAVANOR.SerialIf
{
    public static class MessageHelper
    {
        /// <summary>
        /// A missing reply counts as an error, as does one whose Cmd byte is 0xFF.
        /// </summary>
        public static bool IsError(Message? msg) => msg is null || msg.IsError;

        public static bool IsNotAnswer([NotNullWhen(true)] this Message? msg) => msg?.IsError ?? true;

        /// <summary>
        /// On normal return msg is a non-null reply that is not an error.
        /// </summary>
        public static void ThrowIfNotAnswer([NotNull] this Message? msg)
        {
            if (msg is null)
            {
                throw new NoAnswerException();
            }
            if (msg.IsError)
            {
                throw new UnexpectedErrorException(msg);
            }
        }

        public static void ThrowIfNotAnswer([NotNull] this Result<Message, SerialIfError> resp)
        {
            if (resp.IsError)
            {
                throw new NoAnswerException();
            }
        }

        /// <summary>
        /// The size field sits at offset 6, so data needs the full 8 header bytes or slicing
        /// throws.
        /// </summary>
        public static ushort GetPayloadSize(Span<byte> data)
        {
            return BitConverter.ToUInt16(data[Message.OffsetPayloadSize..]);
        }

        public static ushort GetPaddedPayloadSize(ushort payloadSize) =>
             (ushort)(payloadSize + MemoryAlignment.CalcPadding(payloadSize, Message.Alignment));

        public static ushort GetPaddedPayloadSize(Span<byte> data) => GetPaddedPayloadSize(GetPayloadSize(data));

        /// <summary>
        /// For example, a padded payload of 8 gives 8 + 8 = 16 here, and GetMessageDataSize adds
        /// the CRC for 20.
        /// </summary>
        public static ushort GetMessageSize(Span<byte> data) => (ushort)(Message.HeaderSize + GetPaddedPayloadSize(data));

        public static ushort GetMessageSize(ushort payloadSize) => (ushort)(Message.HeaderSize + GetPaddedPayloadSize(payloadSize));

        public static ushort GetMessageDataSize(Span<byte> data) => (ushort)(GetMessageSize(data) + Message.CRC32Length);
        public static ushort GetMessageDataSize(ushort payloadSize) => (ushort)(GetMessageSize(payloadSize) + Message.CRC32Length);

        public static ushort MessageDataSizeToMessageSize(ushort messageDataSize) => (ushort)(messageDataSize - Message.CRC32Length);

        /// <summary>
        /// messageSize is where the CRC begins, so data must reach 4 bytes past it.
        /// </summary>
        public static uint GetCRC(Span<byte> data, ushort messageSize) => BitConverter.ToUInt32(data[messageSize..]);
        public static uint GetCRC(Span<byte> data) => GetCRC(data, GetMessageSize(data));

        public static uint GetCRCWithMessageDataSize(Span<byte> data, ushort messageDataSize) => GetCRC(data, MessageDataSizeToMessageSize(messageDataSize));

        /// <summary>
        /// The CRC covers header, payload and padding, the same range Message.UpdateCRC covers.
        /// </summary>
        public static bool CheckCRC(Span<byte> data, ushort messageSize) => CRC.CalculateCRC(data[..messageSize]) == GetCRC(data, messageSize);
        public static bool CheckCRC(Span<byte> data) => CheckCRC(data, GetMessageSize(data));

        public static bool CheckCRCWithMessageDataSize(Span<byte> data, ushort messageDataSize) => CheckCRC(data, MessageDataSizeToMessageSize(messageDataSize));

        public static Result<SerialIfError> CheckCRCResult(Span<byte> data, ushort messageSize) =>
            CheckCRC(data, messageSize) ? Result<SerialIfError>.Ok : SerialIfError.CRCMismatch;

        public static Result<SerialIfError> CheckCRCResult(Span<byte> data) => CheckCRCResult(data, GetMessageSize(data));

        public static Result<SerialIfError> CheckCRCWithMessageDataSizeResult(Span<byte> data, ushort messageDataSize) => CheckCRCResult(data, MessageDataSizeToMessageSize(messageDataSize));

        /// <summary>
        /// The buffer is not copied, so the message and the caller share its bytes.
        /// </summary>
        public static Message FromFilledBuffer(byte[] buffer, ushort length) => new(buffer, length);

        /// <summary>
        /// A header-only message; the ErrorCode setter stores the code shifted left by 8 with 0xFF
        /// in the low byte, marking it as an error.
        /// </summary>
        public static Message FromError(uint errorCode) => new(0, 0) { ErrorCode = errorCode };

        public static Message Create(Command cmd) => new(cmd.Cmd, 0);

        /// <summary>
        /// The writer's stream is capped at payloadLength, so writeData may write fewer bytes,
        /// shrinking SizePayload, but writing more throws; the buffer outlives the disposed writer.
        /// </summary>
        public static Message Create(Command cmd, ushort payloadLength, Action<BinaryWriter> writeData)
        {
            var msg = new Message(cmd.Cmd, payloadLength);
            using (BinaryWriter wr = msg.GetWriter())
            {
                writeData(wr);
                msg.SetPayloadSize(wr);
                return msg;
            }
        }
    }
}
