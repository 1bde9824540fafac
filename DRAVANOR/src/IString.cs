namespace DRAVANOR;

/// <summary>
/// A text shown to the user; ToString returns the text.
/// </summary>
public interface IString
{
    string Value { get; }
}

/// <summary>
/// A text that does not change (not localised).
/// </summary>
public sealed class FixedString : IString, IEquatable<FixedString>
{
    public static IString Empty { get; } = new FixedString(string.Empty);

    public FixedString(string value)
    {
        Value = value ?? string.Empty;
    }

    public string Value { get; }

    public bool Equals(FixedString? other) => other is not null && Value == other.Value;
    public override bool Equals(object? obj) => obj is FixedString other && Equals(other);
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value;
}

public static class FixedStringHelpers
{
    public static IString Empty => FixedString.Empty;

    public static IString ToFixedString(this string value) => new FixedString(value);

    /// <summary>
    /// An error result with the text.
    /// </summary>
    public static Result<IString> ToFixedResult(this string error) => new(error.ToFixedString());

    /// <summary>
    /// An error result with the text, for a result of type T.
    /// </summary>
    public static Result<T, IString> ToFixedResult<T>(this string error) => new(error.ToFixedString());

    /// <summary>
    /// The text as the error of a result of type T.
    /// </summary>
    public static Result<T, IString> ToResult<T>(this IString error) => new(error);
}
