namespace DRAVANOR.GUI;

/// <summary>
/// Kind of a message shown to the user.
/// </summary>
public enum MessageType
{
    Information,
    Warning,
    Error,
}

public static class MessageTypeHelper
{
    /// <summary>
    /// Display name of the message kind, e.g. "Warning".
    /// </summary>
    public static string GetName(MessageType type) => type.ToString();
}

/// <summary>
/// Shows messages to the user (the GUI implements it with message boxes).
/// </summary>
public interface IMessageService
{
    void Send(MessageType type, IString title, IString msg);
    void Send(MessageType type, IString msg);
}

/// <summary>
/// The message service of the running application; the program start sets <see cref="Current"/>.
/// </summary>
public static class MessageService
{
    public static IMessageService Current { get; set; } = null!;

    public static void Send(MessageType type, IString title, IString msg) => Current.Send(type, title, msg);

    public static void Send(MessageType type, IString msg) => Current.Send(type, msg);

    /// <summary>
    /// Reports a failure: the callers send error texts ("Failed to ..."), so the kind is
    /// <see cref="MessageType.Error"/>.
    /// </summary>
    public static void Send(this IMessageService service, IString msg) => service.Send(MessageType.Error, msg);
}
