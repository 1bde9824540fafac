namespace DRAVANOR;

/// <summary>
/// A value of type T or nothing. The default value is nothing.
/// </summary>
public readonly struct Maybe<T> : IEquatable<Maybe<T>>
{
    private readonly bool _hasValue;
    private readonly T _value;

    public Maybe(T value)
    {
        _hasValue = value is not null;
        _value = value;
    }

    public static Maybe<T> Nothing => default;

    public bool IsOk => _hasValue;
    public bool IsNothing => !_hasValue;

    /// <summary>
    /// The value; throws when there is nothing.
    /// </summary>
    public T Value => _hasValue ? _value : throw new InvalidOperationException("Maybe has no value");

    public T ValueOrDefault(T defaultValue) => _hasValue ? _value : defaultValue;

    public Maybe<U> Match<U>(Func<T, U> some) => _hasValue ? new Maybe<U>(some(_value)) : Maybe<U>.Nothing;

    public U Match<U>(Func<T, U> some, Func<U> none) => _hasValue ? some(_value) : none();

    public Result<T, E> ToResult<E>(Func<E> error) => _hasValue ? new Result<T, E>(_value) : new Result<T, E>(error());

    /// <summary>
    /// True when there is a value equal to other.
    /// </summary>
    public bool Equals(T other) => _hasValue && EqualityComparer<T>.Default.Equals(_value, other);

    public bool Equals(Maybe<T> other) =>
        _hasValue == other._hasValue && (!_hasValue || EqualityComparer<T>.Default.Equals(_value, other._value));

    public override bool Equals(object? obj) => obj switch
    {
        Maybe<T> m => Equals(m),
        T v => Equals(v),
        _ => false,
    };

    public override int GetHashCode() => _hasValue ? EqualityComparer<T>.Default.GetHashCode(_value!) : 0;

    public override string ToString() => _hasValue ? $"{_value}" : "Nothing";

    public static implicit operator Maybe<T>(T value) => new(value);
    public static implicit operator Maybe<T>(MaybeNothing _) => default;
}

/// <summary>
/// Nothing without value type; converts to any Maybe&lt;T&gt;.
/// </summary>
public readonly struct MaybeNothing
{
}

public static class Maybe
{
    public static MaybeNothing Nothing => default;

    public static Maybe<T> Value<T>(T value) => new(value);

    public static Maybe<T> FromValue<T>(T value) => new(value);
}
