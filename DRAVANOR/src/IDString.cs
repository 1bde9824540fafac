using DRAVANOR.Device;

namespace DRAVANOR;

/// <summary>
/// A text with the handle that identifies what it names (for example a log entry or value).
/// </summary>
public sealed class IDString : IString, IEquatable<IDString>
{
    /// <param name="handle">identifies the named thing</param>
    /// <param name="value">the text</param>
    /// <param name="isFixed">true when the text is fixed (not localised)</param>
    public IDString(UInt32Handle handle, string value, bool isFixed)
    {
        Handle = handle;
        Value = value;
        IsFixed = isFixed;
    }

    public UInt32Handle Handle { get; }
    public string Value { get; }
    public bool IsFixed { get; }

    public bool Equals(IDString? other) => other is not null && Handle.Equals(other.Handle) && Value == other.Value;
    public override bool Equals(object? obj) => obj is IDString other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Handle, Value);
    public override string ToString() => Value;
}
