namespace DRAVANOR.Logging;

/// <summary>
/// Kind of a log line written through <see cref="Logger"/>.
/// </summary>
public enum MessageType
{
    Standard,
    Info,
    Warning,
    Error,
    Trace,
    Debug,
}
