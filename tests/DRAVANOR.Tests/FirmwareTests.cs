/*
 * Builds firmware images in the byte layout the image files carry, wraps them in Intel HEX text
 * and writes that to temporary files. UpdateHelper then parses those files back into UpdaterImage
 * values, and the tests compare each field with what the builder put in. A broken checksum must
 * come back as an error or an exception, depending on the call. The last test sends a parsed image
 * through the device handler's job queue and reads the version and info back from the device.
 */
using System.Text;
using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.Tests;

/// <summary>
/// 002 firmware update: image files (Intel HEX) read by UpdateHelper, and the image written through the
/// device job queue to the emulated device in updater mode.
/// </summary>
[Collection("FTD2XX bus")]
public class FirmwareTests
{
    /// <summary>
    /// Shared with the write test, which compares it with the firmware info the device reports
    /// after the update.
    /// </summary>
    internal static readonly FirmwareInfo AppInfo = new("MobileSens App", "MobileSens", "2.1.3", "2025-03-01", "10:20:30", "r2130");
    internal static readonly VersionExt AppVersion = new("MobSenS", 2, 1, 3, "APPL");

    /// <summary>An image as the files carry it: header, firmware info, brand, then program bytes.</summary>
    internal static byte[] Image(FirmwareType type, VersionExt version, FirmwareInfo info, int programSize)
    {
        using var ms = new MemoryStream();
        // Header layout: magic, type byte at offset 4, version bytes, four zero bytes, then the
        // NUL-terminated strings.
        ms.Write("FWIM"u8);
        ms.WriteByte((byte)type);
        ms.Write(version.ToBytes());
        ms.Write(new byte[4]);
        // The last string is the brand, which the parser exposes as Brand.Name.
        foreach (var s in new[] { info.Name, info.Device, info.Version, info.Date, info.Time, info.Revision, "MobileSens" })
        {
            ms.Write(Encoding.UTF8.GetBytes(s + "\0"));
        }
        // Program bytes follow the pattern i*7 truncated to a byte, so i = 40 gives 280 - 256 =
        // 24.
        ms.Write(Enumerable.Range(0, programSize).Select(i => (byte)(i * 7)).ToArray());
        byte[] data = ms.ToArray();
        // Puts the total image length at offset 21 once the length is known, which is why the
        // parsed Size equals the array length.
        BitConverter.TryWriteBytes(data.AsSpan(21), data.Length);
        return data;
    }

    /// <summary>Intel HEX of the images at the given addresses (16-byte data records, linear address records).</summary>
    internal static string Hex(params (uint Address, byte[] Data)[] images)
    {
        var sb = new StringBuilder();
        void Record(byte type, ushort address, ReadOnlySpan<byte> data)
        {
            // Checksum is the two's complement of the byte sum, so the end record 00 00 00 01 sums
            // to 1 and gets FF.
            byte[] rec = [(byte)data.Length, (byte)(address >> 8), (byte)address, type, .. data, 0];
            rec[^1] = (byte)-rec.Aggregate(0, (a, b) => a + b);
            sb.Append(':').AppendLine(Convert.ToHexString(rec));
        }
        foreach (var (start, data) in images)
        {
            for (int i = 0; i < data.Length; i += 16)
            {
                uint address = start + (uint)i;
                // A type 4 record carries the upper 16 address bits. It comes at each image start
                // and again when a chunk begins a new 64 KiB segment: for the image at 0xFF00, i =
                // 256 gives 0x10000 and the record 0001.
                if (i == 0 || (address & 0xFFFF) < 16)
                {
                    Record(4, 0, [(byte)(address >> 24), (byte)(address >> 16)]);
                }
                Record(0, (ushort)address, data.AsSpan(i, Math.Min(16, data.Length - i)));
            }
        }
        // The end-of-file record, ":00000001FF".
        Record(1, 0, []);
        return sb.ToString();
    }

    private static string WriteHexFile(string hex)
    {
        // A GUID name keeps concurrent runs apart; each test deletes its own file.
        string path = Path.Combine(Path.GetTempPath(), $"fw_{Guid.NewGuid():N}.hex");
        File.WriteAllText(path, hex);
        return path;
    }

    [Fact]
    public void ImageFile_ParsesIntoImages()
    {
        byte[] app = Image(FirmwareType.Application, AppVersion, AppInfo, 3000);
        byte[] upd = Image(FirmwareType.Updater, new VersionExt("MobSenU", 1, 1, 0, "UPDT"), AppInfo with { Name = "MobileSens Upd" }, 100);
        // The application image starts at 0xFF00 and runs past 0x10000, so parsing has to honour
        // the segment record.
        string path = WriteHexFile(Hex((0x0000FF00, app), (0x00020000, upd)));

        var images = UpdateHelper.ParseImages(path);
        Assert.Equal([FirmwareType.Application, FirmwareType.Updater], images.Value.Select(i => i.Type));

        UpdaterImage image = UpdateHelper.ParseImage(path).Value;
        Assert.Equal(("MobileSens App", "MobileSens", "MobileSens"), (image.Name, image.Device, image.Brand.Name));
        Assert.Equal(AppVersion, image.Version);
        Assert.Equal((uint)app.Length, image.Size);
        Assert.Equal(AppInfo, image.Info.FirmwareInfo);
        Assert.Equal(app, image.Data);
        File.Delete(path);
    }

    [Fact]
    public void CorruptImageFile_GivesError()
    {
        string hex = Hex((0, Image(FirmwareType.Application, AppVersion, AppInfo, 64)));
        // One data digit changed in the third line: its checksum no longer fits.
        string[] lines = hex.Split(Environment.NewLine);
        // Index 9 is the first data digit (':' plus 2 count, 4 address and 2 type characters).
        // lines[2] is the second data record, after the segment record and the first data record.
        lines[2] = lines[2][..9] + (lines[2][9] == '0' ? '1' : '0') + lines[2][10..];
        string path = WriteHexFile(string.Join(Environment.NewLine, lines));

        Assert.Equal("Invalid HEX file, line 3: checksum mismatch", UpdateHelper.ParseImages(path).Error.Value);
        // The flag chooses between returning null and throwing InvalidDataException for the same
        // bad bytes.
        Assert.Null(UpdateHelper.ParseApplicationImage(File.ReadAllBytes(path), true));
        Assert.Throws<InvalidDataException>(() => UpdateHelper.ParseApplicationImage(File.ReadAllBytes(path), false));
        File.Delete(path);
    }

    [Fact]
    public async Task WriteFirmware_DeviceRunsTheNewImage()
    {
        await using var s = await DeviceTests.OpenAsync();

        string path = WriteHexFile(Hex((0x08004000, Image(FirmwareType.Application, AppVersion, AppInfo, 2500))));
        UpdaterImage image = UpdateHelper.ParseImages(path).Value.Single();
        DeviceTaskAction? group = null;
        // Keeps the group the handler creates so that its actions can be inspected after the job.
        s.Handler.ActionGroupFactory = title => group = new DeviceTaskAction(title);
        await s.Handler.Execute("Write Image".ToFixedString(), (dev, _, g) => UpdateHelper.WriteFirmwareAsync(dev, image, true, g));

        Assert.False(group!.HasError);
        // The second action counts the program bytes sent, which must match the parsed image size.
        Assert.Equal(image.Size, group.Actions[1].Count);
        // After the write the device must be back in service mode, running the new image.
        Assert.True(s.Device.IsService);
        Assert.Equal(AppVersion, (await s.Device.SerialIf.GetApplVersionAsync()).Value);
        Assert.Equal(AppInfo, (await s.Device.SerialIf.GetFirmwareInfoAsync()).Value);
        File.Delete(path);
    }
}
