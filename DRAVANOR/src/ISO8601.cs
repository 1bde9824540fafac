using System.Globalization;

namespace DRAVANOR;

/// <summary>
/// Times as ISO 8601 text; the file name forms use '-' instead of ':' between hours, minutes and seconds.
/// </summary>
public static class ISO8601
{
    public static string AsISO8601Millis(this DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static string AsISO8601Filename(DateTime time) => time.ToString("yyyy-MM-ddTHH-mm-ss", CultureInfo.InvariantCulture);

    public static string AsISO8601MillisFilename(DateTime time) => time.ToString("yyyy-MM-ddTHH-mm-ss.fff", CultureInfo.InvariantCulture);
}
