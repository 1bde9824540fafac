namespace DRAVANOR;

/// <summary>
/// Padding and alignment of sizes and stream positions.
/// </summary>
public static class MemoryAlignment
{
    /// <summary>
    /// Bytes needed after size to reach the next multiple of alignment (5 with 4 gives 3, 8 gives 0).
    /// </summary>
    public static uint CalcPadding(uint size, uint alignment) => (alignment - size % alignment) % alignment;

    /// <summary>
    /// Rounds value up to the next multiple of alignment.
    /// </summary>
    public static uint Align(this uint value, uint alignment) => value + CalcPadding(value, alignment);

    /// <summary>
    /// Moves the position forward to the next multiple of alignment.
    /// </summary>
    public static void Align(this Stream stream, uint alignment) =>
        stream.Position += (alignment - stream.Position % alignment) % alignment;
}
