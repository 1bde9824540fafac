namespace DRAVANOR;

/// <summary>
/// One step of a longer job that the job reports on; disposing it completes it.
/// </summary>
public interface IAction : IDisposable, IEquatable<IAction>
{
    /// <summary>Completes the step successfully.</summary>
    void Complete();
    void Complete(bool success);
    void Complete(bool success, IString message);
    /// <summary>Completes the step successfully with a message.</summary>
    void Complete(IString message);
    /// <summary>Completes the step as failed.</summary>
    void SetError();
    void SetError(IString message);
    /// <summary>Starts the step again (clears completion, message and time).</summary>
    void Restart();
}

/// <summary>
/// A step that counts (bytes, items); <see cref="IProgress{T}.Report"/> adds to the count.
/// </summary>
public interface ICountAction : IAction, IProgress<uint>
{
    /// <summary>
    /// Formats the count for display (e.g. human-readable bytes); null shows the plain number.
    /// </summary>
    Func<uint, IString>? Convert { get; set; }
}

/// <summary>
/// A counting step whose total is known (0 while unknown).
/// </summary>
public interface IProgressAction : ICountAction
{
    uint Total { get; set; }

    /// <summary>
    /// Formats the total for display; null shows the plain number.
    /// </summary>
    Func<uint, IString>? ConvertTotal { get; set; }
}

/// <summary>
/// A step made of sub-steps, added while the job runs.
/// </summary>
public interface IActionGroup : IAction, Progress.IProcedure
{
    IAction AddAction(IString name);
    ICountAction AddCountAction(IString name);
    ICountAction AddCountAction(IString name, IString unit);
    IProgressAction AddProgressAction(IString name);
    IProgressAction AddProgressAction(IString name, IString unit);
    IProgressAction AddProgressAction(IString name, IString unit, uint Total);
    IProgressAction AddProgressAction(IString name, uint Total);
    IActionGroup AddGroupAction(IString name);
}

/// <summary>
/// Raised when a step changed; <paramref name="completed"/> is true once it is complete.
/// </summary>
public delegate void ActionUpdated(bool completed);

/// <summary>
/// A step that tells observers about its changes.
/// </summary>
public interface IEventAction : IAction
{
    event ActionUpdated ActionUpdated;
}

public interface IEventActionGroup : IEventAction, IActionGroup
{
}

public interface ICountEventAction : IEventAction
{
    /// <inheritdoc cref="ICountAction.Convert"/>
    Func<uint, IString>? Convert { get; }
}

public interface IProgressEventAction : ICountEventAction
{
    /// <inheritdoc cref="IProgressAction.ConvertTotal"/>
    Func<uint, IString>? ConvertTotal { get; }
}
