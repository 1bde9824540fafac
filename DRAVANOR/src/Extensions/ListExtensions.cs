namespace DRAVANOR.Extensions;

/// <summary>
/// A list used as a fixed window: Push adds at the end, Pop takes from the front.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// Removes and returns the first (oldest) item.
    /// </summary>
    public static T Pop<T>(this List<T> list)
    {
        var item = list[0];
        list.RemoveAt(0);
        return item;
    }

    /// <summary>
    /// Adds item at the end.
    /// </summary>
    public static void Push<T>(this List<T> list, T item) => list.Add(item);

    /// <summary>
    /// Sets every item to value.
    /// </summary>
    public static void Set<T>(this List<T> list, T value)
    {
        for (int i = 0; i < list.Count; i++) list[i] = value;
    }
}

/// <summary>
/// Counting helpers.
/// </summary>
public static class NumberExtensions
{
    /// <summary>
    /// Runs action count times.
    /// </summary>
    public static void Times(this uint count, Action action)
    {
        for (uint i = 0; i < count; i++) action();
    }
}
