using DRAVANOR.GUI;
using System.Diagnostics;

namespace DRAVANOR.Progress
{
    /// <summary>
    /// A step of a job as shown in the progress dialog: name, run time, and once complete its
    /// success and message. Every change raises <see cref="ActionUpdated"/>.
    /// </summary>
    public class EventAction : IActionHandler
    {
        private readonly Stopwatch _Watch = Stopwatch.StartNew();
        private readonly object _Lock = new();

        public EventAction(IString name)
        {
            Name = name;
        }

        public event ActionUpdated? ActionUpdated;

        public IString Name { get; }

        public IString Message { get; protected set; } = FixedStringHelpers.Empty;

        public bool Completed { get; private set; }

        public bool? Success { get; private set; }

        public double TimeElapsedMs => _Watch.Elapsed.TotalMilliseconds;

        protected void OnActionUpdated(bool completed)
        {
            ActionUpdated?.Invoke(completed);
        }

        /// <summary>
        /// Completes successfully; a group takes its success from its steps instead.
        /// </summary>
        public virtual void Complete() => Complete(true);

        /// <summary>
        /// The first completion counts: a step that is already complete (e.g. failed by
        /// SetError and then disposed) keeps its result until <see cref="Restart"/>.
        /// </summary>
        public void Complete(bool success)
        {
            lock (_Lock)
            {
                if (Completed)
                    return;
                _Watch.Stop();
                Success = success;
                Completed = true;
            }
            OnActionUpdated(true);
        }

        public void Complete(bool success, IString message)
        {
            lock (_Lock)
            {
                if (Completed)
                    return;
                Message = message;
            }
            Complete(success);
        }

        public void Complete(IString message) => Complete(true, message);

        public void SetError() => Complete(false);

        public void SetError(IString message) => Complete(false, message);

        public virtual void Restart()
        {
            lock (_Lock)
            {
                Completed = false;
                Success = null;
                Message = FixedStringHelpers.Empty;
                _Watch.Restart();
            }
            OnActionUpdated(false);
        }

        /// <summary>
        /// Disposing completes a step that is still running.
        /// </summary>
        public void Dispose()
        {
            if (!Completed)
                Complete();
        }

        public bool Equals(IAction? other) => ReferenceEquals(this, other);
    }
}
