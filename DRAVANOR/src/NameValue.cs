using System.Globalization;

namespace DRAVANOR;

/// <summary>
/// A named value shown as text.
/// </summary>
public sealed record NameValueItem(string Name, string Value);

/// <summary>
/// A named group of values and of sub-groups, for display and for info sectors.
/// </summary>
public sealed record NameValueGroup(string Name, NameValueItem[] Items, NameValueGroup[] Groups);

public static class NameValueHelper
{
    public static NameValueGroup CreateGroup(string name, params NameValueItem[] items) => new(name, items, []);

    public static NameValueGroup CreateGroup(string name, IEnumerable<NameValueItem> items, params NameValueGroup[] groups) =>
        new(name, items.ToArray(), groups);

    /// <summary>
    /// The value as text: byte arrays in hex, other formattable values in the invariant culture.
    /// </summary>
    public static NameValueItem ToNVItem<T>(this T value, string name) => new(name, value switch
    {
        null => string.Empty,
        byte[] bytes => Convert.ToHexString(bytes),
        IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString() ?? string.Empty,
    });

    /// <summary>
    /// The value as text in format, in the invariant culture.
    /// </summary>
    public static NameValueItem ToNVItem<T>(this T value, string name, string format) where T : IFormattable =>
        new(name, value.ToString(format, CultureInfo.InvariantCulture));

    /// <summary>
    /// The converted value as text.
    /// </summary>
    public static NameValueItem ToNVItem<T, R>(this T value, string name, Func<T, R> convert) => convert(value).ToNVItem(name);
}
