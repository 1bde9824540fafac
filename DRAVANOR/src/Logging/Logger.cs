using System.Diagnostics;

namespace DRAVANOR.Logging;

/// <summary>
/// Process-wide log: every line goes to the trace listeners with its time and type.
/// </summary>
public static class Logger
{
    private static readonly object _lock = new();

    /// <summary>
    /// Writes a line of type <see cref="MessageType.Standard"/>.
    /// </summary>
    public static void WriteLine(string message) => WriteLine(MessageType.Standard, message);

    /// <summary>
    /// Writes a line as "time [type] message"; lines from several threads do not interleave.
    /// </summary>
    public static void WriteLine(MessageType type, string message)
    {
        string line = $"{DateTime.Now:HH:mm:ss.fff} [{type}] {message}";
        lock (_lock)
        {
            Trace.WriteLine(line);
        }
    }
}
