namespace DRAVANOR;

/// <summary>
/// Helpers on sequences.
/// </summary>
public static class IEnumerableExt
{
    /// <summary>
    /// Runs func on each item at once and returns the results in order.
    /// </summary>
    public static IEnumerable<TR> ExecEach<T, TR>(this IEnumerable<T> items, Func<T, TR> func)
    {
        var results = new List<TR>();
        foreach (var item in items) results.Add(func(item));
        return results;
    }

    /// <summary>
    /// Runs action on each item.
    /// </summary>
    public static void ExecEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items) action(item);
    }

    /// <summary>
    /// The first item matching predicate, if any.
    /// </summary>
    public static bool TryFirst<T>(this IEnumerable<T> items, Func<T, bool> predicate, out T value)
    {
        foreach (var item in items)
        {
            if (predicate(item))
            {
                value = item;
                return true;
            }
        }
        value = default!;
        return false;
    }

    /// <summary>
    /// A sequence of just item.
    /// </summary>
    public static IEnumerable<T> Yield<T>(this T item)
    {
        yield return item;
    }

    /// <summary>
    /// Calls func count times, in order, and returns the results.
    /// </summary>
    public static IEnumerable<T> Times<T>(this ushort count, Func<T> func)
    {
        var results = new List<T>(count);
        for (int i = 0; i < count; i++) results.Add(func());
        return results;
    }
}

/// <summary>
/// Helpers on arrays.
/// </summary>
public static class ArrayExt
{
    /// <summary>
    /// Bit bit of the array, counted from the lowest bit of the first byte.
    /// </summary>
    public static bool GetBit(this byte[] data, int bit) => (data[bit / 8] >> bit % 8 & 1) != 0;

    /// <summary>
    /// Sets or clears bit bit of the array, counted from the lowest bit of the first byte.
    /// </summary>
    public static void ModBit(this byte[] data, int bit, bool value)
    {
        if (value) data[bit / 8] |= (byte)(1 << bit % 8);
        else data[bit / 8] &= (byte)~(1 << bit % 8);
    }

    public static T[] CloneDeep<T>(this T[] array) => (T[])array.Clone();

    /// <summary>
    /// A copy of the outer and of every inner array.
    /// </summary>
    public static T[][] CloneDeep<T>(this T[][] array) => array.Select(inner => (T[])inner.Clone()).ToArray();

    /// <summary>
    /// From each entry the size bytes starting at offset.
    /// </summary>
    public static byte[][] ExtractSubArray(this byte[][] entries, int size, int offset) =>
        entries.Select(entry => entry.AsSpan(offset, size).ToArray()).ToArray();

    /// <summary>
    /// From each entry the size bytes starting at offset, passed through convert.
    /// </summary>
    public static byte[][] ExtractSubArray(this byte[][] entries, int size, int offset, Func<byte[], byte[]> convert) =>
        entries.Select(entry => convert(entry.AsSpan(offset, size).ToArray())).ToArray();
}
