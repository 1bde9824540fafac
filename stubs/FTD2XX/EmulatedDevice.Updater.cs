// Stand-in part: the updater command group of the emulated MobileSens device firmware (updater mode), taking a
// firmware image as 002's UpdaterProtocol sends it. Written from the wire: the codes mirror UpdaterProtocol's
// constants, the image header is the one the image files carry.
using System.Buffers.Binary;
using System.Text;

namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    public sealed partial class EmulatedDevice
    {
        // Mirrors of UpdaterProtocol's command codes.
        public const byte GrpUpdater = 0x10;
        public const byte SubUpdaterStart = 0x00;
        public const byte SubUpdaterWrite = 0x01;
        public const byte SubUpdaterFinish = 0x02;

        /// <summary>
        /// Image header: 4 ASCII "FWIM", u8 type (= the mode ID the image runs as: 0x01 application/service,
        /// 0x02 updater), 16-byte extended version (the application version), u32 image size, then the firmware
        /// info as six zero-terminated UTF-8 strings and the brand as one more.
        /// </summary>
        public const int ImageHeaderFixedSize = 4 + 1 + VersionExtData.Size + 4;

        /// <summary>Largest image the flash takes.</summary>
        public const int MaxImageSize = 1 << 20;

        /// <summary>The image being received (Start .. Finish), null when none.</summary>
        private byte[]? updaterImage;
        private byte updaterImageType;

        partial void InstallUpdaterGroups()
        {
            RegisterGroup(GrpUpdater, HandleUpdater, DeviceState.UpdaterModeId);
        }

        private DeviceReply HandleUpdater(DeviceRequest request)
        {
            byte[] payload = request.Payload;
            switch (request.Sub)
            {
                case SubUpdaterStart:
                    // Param = image type, payload u32 size: erase the target, expect the image.
                    if (request.Param != DeviceState.ServiceModeId && request.Param != DeviceState.UpdaterModeId)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidReq);
                    }
                    if (payload.Length != 4)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidPayload);
                    }
                    uint size = BinaryPrimitives.ReadUInt32LittleEndian(payload);
                    if (size < ImageHeaderFixedSize || size > MaxImageSize)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidPayload);
                    }
                    updaterImage = new byte[size];
                    Array.Fill(updaterImage, (byte)0xFF);
                    updaterImageType = (byte)request.Param;
                    return DeviceReply.Answer();
                case SubUpdaterWrite:
                    // Payload u32 offset + data.
                    if (updaterImage == null)
                    {
                        return DeviceReply.Error(DeviceErrors.Failed);
                    }
                    if (payload.Length < 4)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidPayload);
                    }
                    uint offset = BinaryPrimitives.ReadUInt32LittleEndian(payload);
                    if ((ulong)offset + (ulong)(payload.Length - 4) > (ulong)updaterImage.Length)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidPayload);
                    }
                    payload.AsSpan(4).CopyTo(updaterImage.AsSpan((int)offset));
                    return DeviceReply.Answer();
                case SubUpdaterFinish:
                    // Payload u32 CRC-32 of the image: check, then run the image's firmware from the next start.
                    if (updaterImage == null)
                    {
                        return DeviceReply.Error(DeviceErrors.Failed);
                    }
                    byte[] image = updaterImage;
                    updaterImage = null;
                    if (payload.Length != 4 || BinaryPrimitives.ReadUInt32LittleEndian(payload) != Crc32.Calculate(image))
                    {
                        return DeviceReply.Error(DeviceErrors.Failed);
                    }
                    return InstallImage(image) ? DeviceReply.Answer() : DeviceReply.Error(DeviceErrors.InvalidPayload);
                default:
                    return DeviceReply.Error(DeviceErrors.NotImplemented);
            }
        }

        /// <summary>Takes the version and firmware info of a received image as those of its mode; false for a bad header.</summary>
        private bool InstallImage(byte[] image)
        {
            if (Encoding.ASCII.GetString(image, 0, 4) != "FWIM" || image[4] != updaterImageType
                || BinaryPrimitives.ReadUInt32LittleEndian(image.AsSpan(5 + VersionExtData.Size)) != image.Length)
            {
                return false;
            }
            var strings = new string[7];
            int pos = ImageHeaderFixedSize;
            for (int i = 0; i < strings.Length; i++)
            {
                int end = Array.IndexOf(image, (byte)0, pos);
                if (end < 0)
                {
                    return false;
                }
                strings[i] = Encoding.UTF8.GetString(image, pos, end - pos);
                pos = end + 1;
            }
            var v = image.AsSpan(5, VersionExtData.Size);
            var version = new VersionExtData(Ascii(v[..8]), v[8], v[9], BinaryPrimitives.ReadUInt16LittleEndian(v[10..]), Ascii(v[12..]));
            State.Modes[updaterImageType].Firmware = new FirmwareInfoData(strings[0], strings[1], strings[2], strings[3], strings[4], strings[5]);
            if (updaterImageType == DeviceState.ServiceModeId)
            {
                State.ApplVersion = version;
            }
            return true;
        }

        private static string Ascii(ReadOnlySpan<byte> data)
        {
            int end = data.IndexOf((byte)0);
            return Encoding.ASCII.GetString(end < 0 ? data : data[..end]);
        }
    }
}
