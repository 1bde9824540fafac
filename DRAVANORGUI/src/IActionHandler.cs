/*
 * Describes an action with its name, message, outcome and elapsed time; the attributes tell
 * nullable analysis that Success is non-null whenever Completed is true.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.GUI
{
    public interface IActionHandler :
        IEventAction
    {
        IString Name { get; }
        [MemberNotNullWhen(true, nameof(Success))]
        bool Completed { [MemberNotNullWhen(true, nameof(Success))] get; }
        IString Message { get; }
        bool? Success { get; }
        double TimeElapsedMs { get; }
    }
}
