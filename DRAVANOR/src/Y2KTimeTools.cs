namespace DRAVANOR;

/// <summary>
/// Y2K timestamps: u32 seconds since 2000-01-01T00:00:00 UTC.
/// </summary>
public static class Y2KTimeTools
{
    public static readonly DateTime Epoch = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The UTC time of a timestamp.
    /// </summary>
    public static DateTime FromY2KTimestamp(this uint timestamp) => Epoch.AddSeconds(timestamp);

    /// <summary>
    /// The timestamp of a time; a local time is converted to UTC first, an unspecified one is taken as UTC.
    /// </summary>
    public static uint ToY2KTimestamp(DateTime time)
    {
        if (time.Kind == DateTimeKind.Local) time = time.ToUniversalTime();
        double seconds = Math.Floor((time - Epoch).TotalSeconds);
        if (seconds < 0 || seconds > uint.MaxValue) throw new ArgumentOutOfRangeException(nameof(time), "Time outside the Y2K timestamp range");
        return (uint)seconds;
    }

    public static uint ToY2KTimestamp(DateOnly date) => ToY2KTimestamp(date.ToDateTime(TimeOnly.MinValue, DateTimeKind.Utc));

    public static DateOnly DateOnlyFromY2KTimestamp(uint timestamp) => DateOnly.FromDateTime(FromY2KTimestamp(timestamp));

    public static DateTime ReadFromY2KTimestamp(this BinaryReader reader) => FromY2KTimestamp(reader.ReadUInt32());

    public static DateOnly ReadDateFromY2KTimestamp(this BinaryReader reader) => DateOnlyFromY2KTimestamp(reader.ReadUInt32());

    public static void WriteAsY2KTimestamp(this BinaryWriter writer, DateTime time) => writer.Write(ToY2KTimestamp(time));

    public static void WriteAsY2KTimestamp(this BinaryWriter writer, DateOnly date) => writer.Write(ToY2KTimestamp(date));
}

/// <summary>
/// A Y2K timestamp as read from a device.
/// </summary>
public readonly record struct Y2KTimestamp(uint Value)
{
    public DateTime ToDateTime() => Y2KTimeTools.FromY2KTimestamp(Value);
}
