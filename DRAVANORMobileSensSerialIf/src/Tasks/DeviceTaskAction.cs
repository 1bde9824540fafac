/*
 * Records in memory the outcome a titled job reports, without showing it anywhere. Completion,
 * error and progress calls only set IsComplete, HasError and Count. Every Add* call creates a
 * child DeviceTaskAction of the same kind, so a job can nest steps to any depth. A parent never
 * reads its children's state.
 */
using DRAVANOR.Progress;

namespace DRAVANOR.MobileSens.SerialIf.Tasks
{
    /// <summary>
    /// The action group a titled job gets when nobody shows it: it keeps the steps, counts and errors the
    /// job reports.
    /// </summary>
    public class DeviceTaskAction : IActionGroup, IProgressAction
    {
        /// <summary>
        /// Children are kept in the order they were added. Nothing removes them, and Restart does
        /// not clear them either.
        /// </summary>
        private readonly List<DeviceTaskAction> _Actions = new();

        public DeviceTaskAction(IString name, uint total = 0)
        {
            Name = name;
            Total = total;
        }

        public IString Name { get; }
        public IReadOnlyList<DeviceTaskAction> Actions => _Actions;
        public bool IsComplete { get; private set; }
        public bool HasError { get; private set; }
        public uint Count { get; private set; }
        public uint Total { get; set; }
        public Func<uint, IString>? Convert { get; set; }
        public Func<uint, IString>? ConvertTotal { get; set; }

        public void Complete() => Complete(true);
        /// <summary>
        /// HasError is combined with |=, so it is sticky: Complete(false) followed by
        /// Complete(true) still leaves HasError true. Only Restart clears it.
        /// </summary>
        public void Complete(bool success)
        {
            IsComplete = true;
            HasError |= !success;
        }
        /// <summary>
        /// The message is dropped; only the success flag matters.
        /// </summary>
        public void Complete(bool success, IString message) => Complete(success);
        public void Complete(IString message) => Complete(true, message);
        public void SetError() => Complete(false);
        public void SetError(IString message) => Complete(false, message);
        public void Restart()
        {
            IsComplete = HasError = false;
            Count = 0;
        }
        /// <summary>
        /// Count accumulates: Report(3) then Report(5) gives 8. The sum is not checked against
        /// Total.
        /// </summary>
        public void Report(uint value) => Count += value;
        /// <summary>
        /// Only Error severity sets HasError, and the action stays incomplete.
        /// </summary>
        public void SetMessage(MessageSeverity severity, IString message) => HasError |= severity == MessageSeverity.Error;

        /// <summary>
        /// The child holds no link back, so its errors do not set this action's HasError.
        /// </summary>
        private DeviceTaskAction Add(IString name, uint total = 0)
        {
            DeviceTaskAction action = new(name, total);
            _Actions.Add(action);
            return action;
        }
        public IAction AddAction(IString name) => Add(name);
        public ICountAction AddCountAction(IString name) => Add(name);
        /// <summary>
        /// Unit strings are dropped by every overload that takes one.
        /// </summary>
        public ICountAction AddCountAction(IString name, IString unit) => Add(name);
        public IProgressAction AddProgressAction(IString name) => Add(name);
        public IProgressAction AddProgressAction(IString name, IString unit) => Add(name);
        public IProgressAction AddProgressAction(IString name, IString unit, uint Total) => Add(name, Total);
        public IProgressAction AddProgressAction(IString name, uint Total) => Add(name, Total);
        public IActionGroup AddGroupAction(IString name) => Add(name);

        public bool Equals(IAction? other) => ReferenceEquals(this, other);

        public void Dispose()
        {
            // Disposing an action that is still open completes it as successful, but an error set
            // before remains because of the |= in Complete.
            if (!IsComplete)
            {
                Complete();
            }
        }
    }
}
