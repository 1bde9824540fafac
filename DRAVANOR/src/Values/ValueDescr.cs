namespace DRAVANOR;

/// <summary>
/// A typed value that can be edited as text and written as bytes.
/// </summary>
public interface IValue
{
    /// <summary>
    /// Takes the value from its text form; false (value unchanged) when the text does not parse.
    /// </summary>
    bool TrySetFromString(string text);

    /// <summary>
    /// The binary form of the value (little-endian).
    /// </summary>
    byte[] ToBytes();
}

/// <summary>
/// Creates values of one type; <see cref="Descr"/> names the type.
/// </summary>
public interface IValueFactory
{
    string Descr { get; }
}

/// <summary>
/// A named value; a <see cref="Const"/> value is fixed and not edited by the user.
/// </summary>
public class ValueDescr
{
    public string Name { get; }
    public IValue Value { get; }
    public bool Const { get; }

    public ValueDescr(string name, IValue value, bool @const = false)
    {
        Name = name;
        Value = value;
        Const = @const;
    }
}

/// <summary>
/// A name with the factory of its value type, from which a <see cref="ValueDescr"/> is made.
/// </summary>
public class ValueDescrFactory
{
    public string Name { get; }
    public IValueFactory Factory { get; }
    public bool Const { get; }

    public ValueDescrFactory(string name, IValueFactory factory, bool @const)
    {
        Name = name;
        Factory = factory;
        Const = @const;
    }
}

public static class ValueDescrHelpers
{
    /// <summary>
    /// The binary forms of the values, one after the other in list order.
    /// </summary>
    public static byte[] ToBytes(this IEnumerable<ValueDescr> values)
        => values.SelectMany(v => v.Value.ToBytes()).ToArray();
}
