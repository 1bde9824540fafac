namespace DRAVANOR;

/// <summary>
/// Success or an error of type E. The default value is a success.
/// </summary>
public readonly struct Result<E>
{
    private readonly bool _isError;
    private readonly E _error;

    public Result(E error)
    {
        _isError = true;
        _error = error;
    }

    public static Result<E> Ok => default;
    public static Result<E> FromError(E error) => new(error);

    public bool IsOk => !_isError;
    public bool IsError => _isError;

    /// <summary>
    /// The error; throws on a success.
    /// </summary>
    public E Error => _isError ? _error : throw new InvalidOperationException("Result is not an error");

    /// <summary>
    /// The first error of this and other, or success when both succeed.
    /// </summary>
    public Result<E> Combine(Result<E> other) => _isError ? this : other;

    public R Match<R>(Func<R> ok, Func<E, R> error) => _isError ? error(_error) : ok();

    public static implicit operator Result<E>(E error) => new(error);
    public static implicit operator Result<E>(ResultOk _) => default;
    public static implicit operator Result<E>(ResultError<E> error) => new(error.Error);

    public override string ToString() => _isError ? $"Error({_error})" : "Ok";
}

/// <summary>
/// A value of type T or an error of type E. A null value is a valid success.
/// </summary>
public readonly struct Result<T, E>
{
    private readonly bool _isError;
    private readonly T _value;
    private readonly E _error;

    public Result(T value)
    {
        _isError = false;
        _value = value;
        _error = default!;
    }

    public Result(E error)
    {
        _isError = true;
        _value = default!;
        _error = error;
    }

    public static Result<T, E> FromResult(T value) => new(value);
    public static Result<T, E> FromError(E error) => new(error);

    public bool IsOk => !_isError;
    public bool IsError => _isError;

    /// <summary>
    /// The value; throws on an error.
    /// </summary>
    public T Value => !_isError ? _value : throw new InvalidOperationException($"Result is an error ({_error})");

    /// <summary>
    /// The error; throws on a success.
    /// </summary>
    public E Error => _isError ? _error : throw new InvalidOperationException("Result is not an error");

    /// <summary>
    /// Maps the value, passing an error on unchanged.
    /// </summary>
    public Result<R, E> OnOk<R>(Func<T, R> convert) => _isError ? new Result<R, E>(_error) : new Result<R, E>(convert(_value));

    public Result<R, E> Match<R>(Func<T, R> convert) => OnOk(convert);

    public R Match<R>(Func<T, R> ok, Func<E, R> error) => _isError ? error(_error) : ok(_value);

    public void Match(Action<T> ok, Action<E> error)
    {
        if (_isError) error(_error);
        else ok(_value);
    }

    /// <summary>
    /// Drops the value, keeping success or the error.
    /// </summary>
    public Result<E> ToResult() => _isError ? new Result<E>(_error) : Result<E>.Ok;

    public static implicit operator Result<T, E>(T value) => new(value);
    public static implicit operator Result<T, E>(E error) => new(error);
    public static implicit operator Result<T, E>(ResultError<E> error) => new(error.Error);
    public static implicit operator Result<E>(Result<T, E> result) => result.ToResult();
    public static explicit operator T(Result<T, E> result) => result.Value;

    public override string ToString() => _isError ? $"Error({_error})" : $"Ok({_value})";
}

/// <summary>
/// A success without value or type; converts to any Result&lt;E&gt;.
/// </summary>
public readonly struct ResultOk
{
}

/// <summary>
/// An error without value type; converts to any Result&lt;E&gt; and Result&lt;T,E&gt;.
/// </summary>
public readonly struct ResultError<E>
{
    public ResultError(E error) => Error = error;
    public E Error { get; }
}

public static class Result
{
    public static ResultOk Ok => default;

    public static ResultError<E> FromError<E>(E error) => new(error);

    /// <summary>
    /// An error with a fixed text.
    /// </summary>
    public static ResultError<IString> FromError(string error) => new(error.ToFixedString());
}
