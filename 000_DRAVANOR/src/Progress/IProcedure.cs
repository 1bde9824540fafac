namespace DRAVANOR.Progress;

public enum MessageSeverity
{
    Info,
    Warning,
    Error,
}

/// <summary>
/// A running procedure that shows a message to the user.
/// </summary>
public interface IProcedure
{
    void SetMessage(MessageSeverity severity, IString message);
}
