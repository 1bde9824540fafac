using DRAVANOR.Cryptography;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The command set of the updater mode over a <see cref="SerialIfProtocol"/>: one command group byte,
    /// sub-commands numbered in the order of the methods; integers little-endian.
    /// An image goes over as Start (Param = <see cref="FirmwareType"/>, payload u32 image size; the device
    /// erases the target), Write (payload u32 offset + image bytes) until the whole image is sent, Finish
    /// (payload u32 CRC-32 of the image; the device checks and installs it).
    /// </summary>
    public class UpdaterProtocol
    {
        #region Command codes

        public const byte GrpUpdater = 0x10;
        public const byte SubUpdaterStart = 0x00;
        public const byte SubUpdaterWrite = 0x01;
        public const byte SubUpdaterFinish = 0x02;

        /// <summary>Timeout of commands that erase or write flash.</summary>
        public const uint LongTimeoutMS = 10000;

        /// <summary>The CRC the device checks the image with (standard CRC-32).</summary>
        public const uint CRCPolynomial = 0xEDB88320;

        #endregion

        public UpdaterProtocol(SerialIfProtocol serialIf)
        {
            SerialIf = serialIf;
        }

        public SerialIfProtocol SerialIf { get; }

        /// <summary>Starts the transfer of an image of <paramref name="size"/> bytes; the device erases its target.</summary>
        public Task<Result<SerialIfError>> StartAsync(FirmwareType type, uint size)
            => SerialIf.RequestResultAsync(new Message(GrpUpdater, SubUpdaterStart, (ushort)type, BitConverter.GetBytes(size).AsSpan()), LongTimeoutMS);

        /// <summary>Ends the transfer; the device checks the image against <paramref name="crc"/> and installs it.</summary>
        public Task<Result<SerialIfError>> FinishAsync(uint crc)
            => SerialIf.RequestResultAsync(new Message(GrpUpdater, SubUpdaterFinish, 0, BitConverter.GetBytes(crc).AsSpan()), LongTimeoutMS);

        /// <summary>
        /// Sends the whole image: Start, Write in chunks of at most MaxPayloadSize - 4 bytes (each reported to
        /// <paramref name="action"/>), Finish with its CRC-32.
        /// </summary>
        public async Task<Result<SerialIfError>> WriteImageAsync(UpdaterImage image, IProgressAction? action)
        {
            byte[] data = image.Data;
            var res = await StartAsync(image.Type, (uint)data.Length);
            if (res.IsError)
            {
                return res;
            }
            res = await ApplicationProtocol.WriteChunkedAsync(SerialIf, GrpUpdater, SubUpdaterWrite, 0, data, LongTimeoutMS, action);
            if (res.IsError)
            {
                return res;
            }
            return await FinishAsync(new CRC32(CRCPolynomial).CalculateCRC(data));
        }
    }
}
