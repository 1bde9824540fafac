using DRAVANOR.GUI;
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.Progress
{
    /// <summary>
    /// A step made of steps added while the job runs. A change of a step is raised as a change of
    /// the group; each added step is announced through <see cref="SubActionsAddedEv"/>.
    /// </summary>
    public class ActionGroup : EventAction, IActionGroupHandler
    {
        private readonly List<EventAction> _Actions = new();

        public ActionGroup(IString name) : base(name)
        {
        }

        public event SubActionsAdded? SubActionsAddedEv;

        /// <summary>
        /// A copy of the steps added so far, in order.
        /// </summary>
        public IEnumerable<IActionHandler> Actions
        {
            get
            {
                lock (_Actions)
                {
                    return _Actions.ToArray();
                }
            }
        }

        public uint NumActions
        {
            get
            {
                lock (_Actions)
                {
                    return (uint)_Actions.Count;
                }
            }
        }

        /// <summary>
        /// The first step that is not complete, or the last one when all are; null while the
        /// group has none.
        /// </summary>
        public IActionHandler CurrentAction
        {
            get
            {
                lock (_Actions)
                {
                    return _Actions.FirstOrDefault(a => !a.Completed) ?? _Actions.LastOrDefault()!;
                }
            }
        }

        /// <summary>
        /// Number (from 1) of <see cref="CurrentAction"/>; 0 while the group has no step.
        /// </summary>
        public uint CurrentActionNum
        {
            get
            {
                lock (_Actions)
                {
                    int idx = _Actions.FindIndex(a => !a.Completed);
                    return (uint)(idx < 0 ? _Actions.Count : idx + 1);
                }
            }
        }

        /// <summary>
        /// Completes the group with success unless one of its steps failed.
        /// </summary>
        public override void Complete()
        {
            Complete(!Actions.Any(a => a.Success == false));
        }

        public void SetMessage(MessageSeverity severity, IString message)
        {
            Message = message;
            OnActionUpdated(false);
        }

        public IAction AddAction(IString name) => Add(new EventAction(name));
        public ICountAction AddCountAction(IString name) => Add(new CountAction(name, null));
        public ICountAction AddCountAction(IString name, IString unit) => Add(new CountAction(name, unit));
        public IProgressAction AddProgressAction(IString name) => Add(new ProgressAction(name, null, 0));
        public IProgressAction AddProgressAction(IString name, IString unit) => Add(new ProgressAction(name, unit, 0));
        public IProgressAction AddProgressAction(IString name, IString unit, uint Total) => Add(new ProgressAction(name, unit, Total));
        public IProgressAction AddProgressAction(IString name, uint Total) => Add(new ProgressAction(name, null, Total));
        public IActionGroup AddGroupAction(IString name) => Add(new ActionGroup(name));

        private T Add<T>(T action) where T : EventAction
        {
            lock (_Actions)
            {
                _Actions.Add(action);
            }
            action.ActionUpdated += Action_Updated;
            SubActionsAddedEv?.Invoke(new IEventAction[] { action });
            OnActionUpdated(false);
            return action;
        }

        private void Action_Updated(bool completed)
        {
            OnActionUpdated(false);
        }
    }
}
