namespace DRAVANOR;

/// <summary>
/// A type that makes a copy of itself.
/// </summary>
public interface ICloneable<T>
{
    T Clone();
}
