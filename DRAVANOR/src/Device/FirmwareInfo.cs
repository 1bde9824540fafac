using System.IO;
using System.Text;

namespace DRAVANOR.Device
{
    /// <summary>
    /// The firmware info a device gives for one firmware image (system commands 0x30 / 0x31).
    /// </summary>
    public sealed record FirmwareInfo(string Name, string Device, string Version, string Date, string Time, string Revision)
    {
        public NameValueGroup ToNVGroup() => NameValueHelper.CreateGroup("Firmware Info",
            Name.ToNVItem(nameof(Name)),
            Device.ToNVItem(nameof(Device)),
            Version.ToNVItem(nameof(Version)),
            Date.ToNVItem(nameof(Date)),
            Time.ToNVItem(nameof(Time)),
            Revision.ToNVItem(nameof(Revision)));
    }

    /// <summary>
    /// Reads firmware infos as the device sends them: one info is six zero-terminated UTF-8
    /// strings in this order
    /// <code>Name \0 Device \0 Version \0 Date \0 Time \0 Revision \0</code>
    /// (an empty field is just its terminator). Several infos (0x31) come back to back without a
    /// count, up to the end of the payload; a payload that ends inside an info is invalid.
    /// </summary>
    public static class FirmwareInfoFactory
    {
        private const int FieldCount = 6;

        /// <summary>
        /// One firmware info from the start of <paramref name="data"/>; null when the data ends
        /// inside it.
        /// </summary>
        public static FirmwareInfo? ReadFirmwareDataZeroTermStrings(byte[] data)
        {
            using MemoryStream ms = new(data, false);
            return ReadFirmwareDataZeroTermStrings(ms);
        }

        /// <summary>
        /// One firmware info from the position of <paramref name="stream"/>; null when the stream
        /// ends inside it.
        /// </summary>
        public static FirmwareInfo? ReadFirmwareDataZeroTermStrings(MemoryStream stream)
        {
            string[] fields = new string[FieldCount];
            for (int i = 0; i < FieldCount; i++)
            {
                string? field = stream.ReadZeroTermString();
                if (field == null)
                { return null; }
                fields[i] = field;
            }
            return new FirmwareInfo(fields[0], fields[1], fields[2], fields[3], fields[4], fields[5]);
        }

        /// <summary>
        /// All firmware infos up to the end of <paramref name="stream"/>; nothing when the stream
        /// ends inside one.
        /// </summary>
        public static Maybe<FirmwareInfo[]> ReadFirmwareInfosZeroTermStrings(MemoryStream stream)
        {
            List<FirmwareInfo> infos = new();
            while (stream.Position < stream.Length)
            {
                FirmwareInfo? info = ReadFirmwareDataZeroTermStrings(stream);
                if (info == null)
                { return Maybe.Nothing; }
                infos.Add(info);
            }
            return infos.ToArray();
        }
    }
}
