using System.Buffers.Binary;
using System.Text;
using DRAVANOR.Device;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// Firmware image files and the firmware update.
    /// <para>
    /// An image file (<c>.hex</c>, and <c>.seex</c> as a setup package stores its image) is Intel HEX text
    /// (records 00 data, 01 end of file, 02 extended segment address, 04 extended linear address; 03/05 start
    /// addresses are ignored). The memory it describes (gaps read as 0xFF) holds one or more images, the first
    /// at the lowest address, each next one at the lowest address with data behind the previous one.
    /// </para>
    /// <para>
    /// An image starts with its header (little-endian): 4 ASCII bytes <see cref="ImageMagic"/>, u8
    /// <see cref="FirmwareType"/>, <see cref="VersionExt"/> (16 bytes, the application version the device reports
    /// once the image runs), u32 image size (header included), then the firmware info as six zero-terminated
    /// UTF-8 strings (Name, Device, Version, Date, Time, Revision; the layout of
    /// <see cref="FirmwareInfoFactory"/>) and the brand as one more zero-terminated string; the program follows
    /// up to the image size.
    /// </para>
    /// </summary>
    public static class UpdateHelper
    {
        public const string ImageMagic = "FWIM";

        /// <summary>Size of the header up to the strings: magic, type, version, size.</summary>
        public const int ImageHeaderFixedSize = 4 + 1 + VersionExt.Size + sizeof(uint);

        /// <summary>All images of an image file.</summary>
        public static Result<UpdaterImage[], IString> ParseImages(string path)
        {
            byte[] file;
            try
            {
                file = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                return $"Cannot read {path}: {e.Message}".ToFixedResult<UpdaterImage[]>();
            }
            return ParseImages(file);
        }

        /// <summary>The application image of an image file.</summary>
        public static Result<UpdaterImage, IString> ParseImage(string path)
            => GetApplicationImage(ParseImages(path));

        /// <inheritdoc cref="ParseImage(string)"/>
        public static Result<UpdaterImage, string> LoadUpdaterImage(string path)
        {
            var result = ParseImage(path);
            return result.IsOk ? result.Value : result.Error.Value;
        }

        /// <summary>
        /// The application image of image file contents (as a setup package stores them); null without data.
        /// An invalid file gives null with <paramref name="ignoreErrors"/>, else an <see cref="InvalidDataException"/>.
        /// </summary>
        public static UpdaterImage? ParseApplicationImage(byte[]? data, bool ignoreErrors)
        {
            if (data is null)
            {
                return null;
            }
            var result = GetApplicationImage(ParseImages(data));
            if (result.IsError)
            {
                return ignoreErrors ? null : throw new InvalidDataException(result.Error.Value);
            }
            return result.Value;
        }

        /// <summary>
        /// Writes <paramref name="image"/> to the device: switches it to updater mode (reset, unlocked with the
        /// credentials of the last unlock) unless it is there, sends the image, and with <paramref name="restart"/>
        /// resets it into service mode, where it runs the new firmware. Each step reports to
        /// <paramref name="actionGroup"/>; a failed step is marked there and ends the update.
        /// </summary>
        public static async Task WriteFirmwareAsync(MobileSens device, UpdaterImage image, bool restart, IActionGroup actionGroup)
        {
            IAction modeAction = actionGroup.AddAction("Enter Updater Mode");
            if (!device.IsUpdater)
            {
                var modeRes = await device.ResetAsync(MobileSensModeHelpers.UpdaterMode);
                if (modeRes.IsError)
                {
                    modeAction.SetError(Errors.GetErrorMessage(modeRes.Error));
                    actionGroup.SetError();
                    return;
                }
            }
            UpdaterProtocol? proto = device.UpdaterProto;
            if (proto is null)
            {
                modeAction.SetError(Errors.GetErrorMessage(SerialIfError.InvalidMode));
                actionGroup.SetError();
                return;
            }
            modeAction.Complete();

            IProgressAction writeAction = actionGroup.AddProgressByteHumanAction("Write Image".ToFixedString(), image.Size);
            var writeRes = await proto.WriteImageAsync(image, writeAction);
            if (writeRes.IsError)
            {
                writeAction.SetError(Errors.GetErrorMessage(writeRes.Error));
                actionGroup.SetError();
                return;
            }
            writeAction.Complete();

            if (restart)
            {
                IAction restartAction = actionGroup.AddAction("Restart Device");
                var restartRes = await device.ResetAsync(MobileSensModeHelpers.ServiceMode);
                if (restartRes.IsError)
                {
                    restartAction.SetError(Errors.GetErrorMessage(restartRes.Error));
                    actionGroup.SetError();
                    return;
                }
                restartAction.Complete();
            }
        }

        private static Result<UpdaterImage, IString> GetApplicationImage(Result<UpdaterImage[], IString> images)
        {
            if (images.IsError)
            {
                return Result<UpdaterImage, IString>.FromError(images.Error);
            }
            UpdaterImage? image = images.Value.FirstOrDefault(i => i.Type == FirmwareType.Application);
            return image is null ? "The file holds no application image".ToFixedResult<UpdaterImage>() : image;
        }

        private static Result<UpdaterImage[], IString> ParseImages(byte[] file)
        {
            var hex = ReadIntelHex(Encoding.ASCII.GetString(file));
            if (hex.IsError)
            {
                return Result<UpdaterImage[], IString>.FromError(hex.Error);
            }
            List<(uint Address, byte[] Data)> records = hex.Value;
            List<UpdaterImage> images = new();
            uint? start = NextAddress(records, 0);
            while (start is uint address)
            {
                var image = ReadImage(records, address);
                if (image.IsError)
                {
                    return Result<UpdaterImage[], IString>.FromError(image.Error);
                }
                images.Add(image.Value);
                start = NextAddress(records, (ulong)address + image.Value.Size);
            }
            if (images.Count == 0)
            {
                return "The file holds no image".ToFixedResult<UpdaterImage[]>();
            }
            return images.ToArray();
        }

        private static Result<UpdaterImage, IString> ReadImage(List<(uint Address, byte[] Data)> records, uint address)
        {
            byte[] header = ReadMemory(records, address, ImageHeaderFixedSize);
            if (Encoding.ASCII.GetString(header, 0, 4) != ImageMagic)
            {
                return $"No image header at 0x{address:X8}".ToFixedResult<UpdaterImage>();
            }
            FirmwareType type = (FirmwareType)header[4];
            if (!Enum.IsDefined(type))
            {
                return $"Unknown firmware type 0x{header[4]:X2} of the image at 0x{address:X8}".ToFixedResult<UpdaterImage>();
            }
            VersionExt version = new(header.AsSpan(5, VersionExt.Size));
            uint size = BinaryPrimitives.ReadUInt32LittleEndian(header.AsSpan(5 + VersionExt.Size));
            if (size < ImageHeaderFixedSize)
            {
                return $"Invalid size of the image at 0x{address:X8}".ToFixedResult<UpdaterImage>();
            }
            byte[] data = ReadMemory(records, address, size);
            using MemoryStream stream = new(data, ImageHeaderFixedSize, data.Length - ImageHeaderFixedSize, false);
            FirmwareInfo? info = FirmwareInfoFactory.ReadFirmwareDataZeroTermStrings(stream);
            string? brand = stream.ReadZeroTermString();
            if (info is null || brand is null)
            {
                return $"Incomplete header of the image at 0x{address:X8}".ToFixedResult<UpdaterImage>();
            }
            return new UpdaterImage(new Brand(brand), type, version, new UpdaterImageInfo(info), data);
        }

        /// <summary>The lowest address at or above <paramref name="from"/> that holds data; null for none.</summary>
        private static uint? NextAddress(List<(uint Address, byte[] Data)> records, ulong from)
        {
            ulong? next = null;
            foreach (var (address, data) in records)
            {
                if ((ulong)address + (ulong)data.Length > from)
                {
                    ulong candidate = Math.Max(address, from);
                    next = next is null ? candidate : Math.Min(next.Value, candidate);
                }
            }
            return (uint?)next;
        }

        /// <summary><paramref name="length"/> bytes of memory from <paramref name="address"/>; bytes no record sets are 0xFF.</summary>
        private static byte[] ReadMemory(List<(uint Address, byte[] Data)> records, uint address, uint length)
        {
            byte[] memory = new byte[length];
            Array.Fill(memory, (byte)0xFF);
            ulong end = (ulong)address + length;
            foreach (var (recAddress, data) in records)
            {
                ulong from = Math.Max(recAddress, address);
                ulong to = Math.Min((ulong)recAddress + (ulong)data.Length, end);
                if (from < to)
                {
                    data.AsSpan((int)(from - recAddress), (int)(to - from)).CopyTo(memory.AsSpan((int)(from - address)));
                }
            }
            return memory;
        }

        /// <summary>The data records of Intel HEX text with their absolute addresses.</summary>
        private static Result<List<(uint Address, byte[] Data)>, IString> ReadIntelHex(string text)
        {
            List<(uint Address, byte[] Data)> records = new();
            uint upper = 0;
            bool end = false;
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (end)
                {
                    return HexError(i + 1, "data after the end-of-file record");
                }
                byte[] record;
                try
                {
                    record = line[0] == ':' ? Convert.FromHexString(line.AsSpan(1)) : [];
                }
                catch (FormatException)
                {
                    record = [];
                }
                if (record.Length < 5 || record.Length != record[0] + 5)
                {
                    return HexError(i + 1, "not a valid record");
                }
                byte sum = 0;
                foreach (byte b in record)
                {
                    sum += b;
                }
                if (sum != 0)
                {
                    return HexError(i + 1, "checksum mismatch");
                }
                uint offset = (uint)(record[1] << 8 | record[2]);
                byte[] data = record[4..^1];
                switch (record[3])
                {
                    case 0x00:
                        records.Add((upper + offset, data));
                        break;
                    case 0x01:
                        end = true;
                        break;
                    case 0x02 when data.Length == 2:
                        upper = (uint)(data[0] << 8 | data[1]) << 4;
                        break;
                    case 0x04 when data.Length == 2:
                        upper = (uint)(data[0] << 8 | data[1]) << 16;
                        break;
                    case 0x03:
                    case 0x05:
                        break;
                    default:
                        return HexError(i + 1, $"unsupported record type 0x{record[3]:X2}");
                }
            }
            if (!end)
            {
                return "Invalid HEX file: the end-of-file record is missing".ToFixedResult<List<(uint, byte[])>>();
            }
            return records;
        }

        private static Result<List<(uint Address, byte[] Data)>, IString> HexError(int line, string what)
            => $"Invalid HEX file, line {line}: {what}".ToFixedResult<List<(uint, byte[])>>();
    }
}
