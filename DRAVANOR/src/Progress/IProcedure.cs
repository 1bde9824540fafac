namespace DRAVANOR.Progress;

public enum MessageSeverity
{
    Error,
}

/// <summary>
/// A running procedure that shows a message to the user.
/// </summary>
public interface IProcedure
{
    void SetMessage(MessageSeverity severity, IString message);
}
