namespace DRAVANOR.Device
{
    /// <summary>
    /// The state of the device's error log. Binary 4 bytes: u16 number of errors in the current
    /// list, u16 number of errors in the whole log.
    /// </summary>
    public sealed record DeviceErrorInfo(ushort Count, ushort AllCount)
    {
        public const int Size = 4;

        public static DeviceErrorInfo Parse(ReadOnlySpan<byte> data)
        {
            if (data.Length < Size)
            { throw new ArgumentException($"Device error info needs {Size} bytes", nameof(data)); }
            return new DeviceErrorInfo((ushort)(data[0] | data[1] << 8), (ushort)(data[2] | data[3] << 8));
        }
    }

    /// <summary>
    /// One entry of the device's error log. Binary 8 bytes: u32 Y2K timestamp (seconds since
    /// 2000-01-01 UTC), u16 error code, u16 parameter; a list is entries back to back.
    /// </summary>
    public sealed record DeviceError(uint Timestamp, ushort Code, ushort Param)
    {
        public const int Size = 8;
        public DateTime Time => Y2KTimeTools.FromY2KTimestamp(Timestamp);

        /// <summary>
        /// The entries of <paramref name="data"/>; its length must be a multiple of <see cref="Size"/>.
        /// </summary>
        public static DeviceError[] ParseList(ReadOnlySpan<byte> data)
        {
            if (data.Length % Size != 0)
            { throw new ArgumentException($"Device error list length {data.Length} is no multiple of {Size}", nameof(data)); }

            DeviceError[] errors = new DeviceError[data.Length / Size];
            for (int i = 0; i < errors.Length; i++)
            {
                ReadOnlySpan<byte> e = data.Slice(i * Size, Size);
                errors[i] = new DeviceError((uint)(e[0] | e[1] << 8 | e[2] << 16 | e[3] << 24),
                    (ushort)(e[4] | e[5] << 8), (ushort)(e[6] | e[7] << 8));
            }
            return errors;
        }
    }
}
