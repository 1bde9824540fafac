/*
 * Extensions that move payload bytes between a Message's buffer and streams; the stream position
 * or the count read becomes the new SizePayload, and headers and CRC are never touched here.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace DRAVANOR.SerialIf
{
    public static class MessageExtensions
    {
        /// <summary>
        /// The stream shares the message buffer and cannot grow: it spans only the current
        /// SizePayload bytes, so writes past that length throw, and Position 0 is the first payload
        /// byte.
        /// </summary>
        public static MemoryStream GetPayloadStream(this Message msg) =>
            new MemoryStream(msg._Buffer, Message.OffsetPayload, msg.SizePayload);

        public static BinaryReader GetPayloadReader(this Message msg) => new(msg.GetPayloadStream());

        public static BinaryWriter GetWriter(this Message msg)
        {
            MemoryStream? str = msg.GetPayloadStream();
            if (str != null) return new BinaryWriter(str);
            throw new ArgumentException("Invalid msg without payload for data");
        }

        /// <summary>
        /// Position counts from the payload start, so it equals the bytes written.
        /// </summary>
        public static void SetPayloadSize(this Message msg, Stream stream) =>
            msg.SizePayload = (ushort)stream.Position;

        public static void SetPayloadSize(this Message msg, BinaryWriter wr) => msg.SetPayloadSize(wr.BaseStream);

        /// <summary>
        /// Reads at most the current SizePayload bytes, then shrinks SizePayload to the count
        /// actually read, which is 0 at end of stream.
        /// </summary>
        public static int Read(this Stream stream, Message msg)
        {
            int read = stream.Read(msg.Payload);
            if (read >= 0)
            {
                msg.SizePayload = (ushort)read;
            }
            return read;
        }

        public static async Task<int> ReadAsync(this Stream stream, Message msg)
        {
            int read = await stream.ReadAsync(msg.PayloadMemory);
            if (read >= 0)
            {
                msg.SizePayload = (ushort)read;
            }
            return read;
        }

        public static void Write(this Stream stream, Message msg) => stream.Write(msg.Payload);
        public static bool IsParamTrue(this Message? msg) => msg is { Param: not 0 };
    }
}
