namespace DRAVANOR;

public static class ActionHelpers
{
    /// <summary>
    /// A byte count as text with a binary unit, e.g. 1536 gives "1.5 KiB".
    /// </summary>
    public static IString ByteHuman(uint bytes) => DataSize.Format(bytes, true).ToFixedString();

    /// <summary>
    /// Shows the count (and for a progress step the total) as human-readable bytes.
    /// </summary>
    public static void SetByteHuman(this ICountAction action)
    {
        action.Convert = ByteHuman;
        if (action is IProgressAction progress)
        {
            progress.ConvertTotal = ByteHuman;
        }
    }

    /// <summary>
    /// Adds a progress step over <paramref name="size"/> bytes shown as human-readable bytes.
    /// </summary>
    public static IProgressAction AddProgressByteHumanAction(this IActionGroup group, IString name, uint size)
    {
        IProgressAction action = group.AddProgressAction(name, size);
        action.SetByteHuman();
        return action;
    }

    public static IAction AddAction(this IActionGroup group, string name) => group.AddAction(name.ToFixedString());

    public static ICountAction AddCountAction(this IActionGroup group, string name) => group.AddCountAction(name.ToFixedString());

    public static IProgressAction AddProgressAction(this IActionGroup group, string name) => group.AddProgressAction(name.ToFixedString());
}
