/*
 * Runs a job inside a progress dialog and shows the steps the job reports. ActionDialogViewModel
 * wraps an ActionGroup: the job gets the dialog as its IActionGroup, and each reporting call is
 * passed on to that group. ActionGroupViewModel turns each step the group announces into a child
 * view model on the UI thread, and ActionViewModel throttles the refreshes of one step with a
 * one-shot timer. The dialog keeps the running task so that closing waits for it, and after a
 * successful finish a timer closes the dialog two seconds later.
 */
using DRAVANOR.Progress;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    public class ActionDialogViewModel : DlgViewModelAsync, IActionGroupHandler
    {
        private readonly ActionGroup _actionGroup;

        /// <summary>
        /// The job starts when execute is called, before the dialog is shown; the dialog and its
        /// group are disposed once the dialog's task ends.
        /// </summary>
        public static async Task ShowDialogAsync(IString title, Func<IActionGroup, Task> execute)
        {
            using ActionDialogViewModel actionDlgVM = new ActionDialogViewModel(title);
            await actionDlgVM.WaitAsync(execute(actionDlgVM));
        }
        public static async Task<T> ShowDialogAsync<T>(IString title, Func<IActionGroup, Task<T>> execute)
        {
            using ActionDialogViewModel actionDlgVM = new ActionDialogViewModel(title);
            return await actionDlgVM.WaitAsync(execute(actionDlgVM));
        }
        /// <summary>
        /// Non-blocking form: queues the dialog on the UI thread and returns at once the group the
        /// caller reports to. The dialog finishes when the group completes: it closes 2 s after
        /// success and stays open after a failure until the user closes it.
        /// </summary>
        public static ActionDialogViewModel Show(IString title)
        {
            // Not disposed here, because the caller keeps reporting to the returned object after
            // Show returns.
            ActionDialogViewModel actionDlgVM = new ActionDialogViewModel(title);
            // Continuations run asynchronously, so the dialog never finishes inside the caller's
            // Complete or SetError.
            TaskCompletionSource completed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // Only an update flagged as done ends the wait, and TrySetResult keeps a second
            // completion from throwing.
            actionDlgVM.ActionUpdated += done =>
            {
                if (done)
                {
                    completed.TrySetResult();
                }
            };
            // The dialog's task is not awaited, so Show does not wait for the dialog.
            DispatcherHelper.CheckBeginInvokeOnUI(() => _ = actionDlgVM.WaitAsync(completed.Task));
            return actionDlgVM;
        }
        public ActionDialogViewModel(IString name)
        {
            // The group must exist before Group is built: the base constructor subscribes to
            // ActionUpdated and ActionGroupViewModel subscribes to SubActionsAddedEv, and both
            // events forward to _actionGroup.
            _actionGroup = new ActionGroup(name);
            Group = new ActionGroupViewModel(this);
            _actionGroup.ActionUpdated += _actionGroup_Updated;
        }

        public override bool AllowCancel => false;

        public double TimeElapsedMs => _actionGroup.TimeElapsedMs;

        private void _actionGroup_Updated(bool completed)
        {
            if (completed)
            {
                OnPropertyChanged(nameof(Finished));
            }
        }

        public ActionGroupViewModel Group { get; }

        /// <summary>
        /// Holds the work last given to a WaitAsync overload, so that OnCloseAsync can wait for it;
        /// Wait(Action) leaves it unset.
        /// </summary>
        Task Task { get; set; }
        public Task<T> WaitAsync<T>(Task<T> task)
        {
            Task = task;
            return ActionProgressDialog.ShowDialogAsync(task, this);
        }

        /// <summary>
        /// The function runs here on the caller's thread, up to its first await, before the dialog
        /// is shown.
        /// </summary>
        public Task WaitAsync(Func<Task> func)
        {
            Task task = func();
            Task = task;
            return ActionProgressDialog.ShowDialogAsync(task, this);
        }

        public Task<T> WaitAsync<T>(Func<Task<T>> func)
        {
            Task<T> task = func();
            Task = task;
            return ActionProgressDialog.ShowDialogAsync(task, this);
        }

        public Task WaitAsync(Task task)
        {
            Task = task;
            return ActionProgressDialog.ShowDialogAsync(task, this);
        }

        public void Wait(Action action)
        {
            ActionProgressDialog.ShowDialog(action, this);
        }

        public bool Finished => _finished || _actionGroup.Completed;

        public IString Title => _actionGroup.Name;

        private bool _finished;

        System.Threading.Timer timeoutTimer;

        /// <summary>
        /// Group.FinishAction calls back into Complete(), so success is taken from the steps and is
        /// false if any step failed. Success is read only after that call, so the auto-close starts
        /// only after a successful run.
        /// </summary>
        public void FinishAction()
        {
            _finished = true;
            Group.FinishAction();
            OnPropertyChanged(nameof(Finished));
            if (_actionGroup.Success == true)
            {
                // One-shot timer, due in 2000 ms; a period of -1 means it does not repeat. The
                // field keeps the timer from being collected and lets it be disposed on close.
                timeoutTimer = new (OnTimerElapsed, null, 2000, -1);
            }
        }
        /// <summary>
        /// Lets the group decide success from its steps; this also serves as IAction.Complete,
        /// which ActionGroupViewModel.FinishAction calls.
        /// </summary>
        public void Complete()
        {
            _actionGroup.Complete();
        }
        private void OnTimerElapsed(object state)
        {
            CloseAction?.Invoke();
        }
        protected override async Task OnClosedAsync()
        {
            await base.OnClosedAsync();
            // Stops a pending auto-close from invoking CloseAction after the dialog has closed.
            timeoutTimer?.Dispose();
        }

        /// <summary>
        /// Closing waits for the running work first. A failure of the work is not rethrown here
        /// (the caller of ShowDialogAsync gets it), so OK or Cancel still close the dialog.
        /// </summary>
        protected override async Task OnCloseAsync()
        { 
            if(Task is not null)
            {
                // Resumes on the captured context so the base close runs where it would without
                // this wait.
                await Task.ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing | ConfigureAwaitOptions.ContinueOnCapturedContext);
            }
            await base.OnCloseAsync();
        }

        #region IActionGroup

        public ObservableCollection<ActionViewModel> Actions => Group.Actions;
        /// <summary>
        /// Explicit, so the public Actions can return view models for binding while the interface
        /// still returns the group's own steps.
        /// </summary>
        IEnumerable<IActionHandler> IActionGroupHandler.Actions => _actionGroup.Actions ?? Enumerable.Empty<IActionHandler>();
        IActionHandler IActionGroupHandler.CurrentAction => _actionGroup.CurrentAction;
        IString IActionHandler.Name => _actionGroup.Name;
        uint IActionGroupHandler.NumActions => _actionGroup.NumActions;
        uint IActionGroupHandler.CurrentActionNum => _actionGroup.CurrentActionNum;
        bool IActionHandler.Completed => _actionGroup.Completed;
        bool? IActionHandler.Success => _actionGroup.Success;
        public IString Message => _actionGroup.Message;

        public void Complete(bool success) => _actionGroup.Complete(success);
        public event SubActionsAdded SubActionsAddedEv
        {
            add => _actionGroup.SubActionsAddedEv += value;
            remove => _actionGroup.SubActionsAddedEv -= value;
        }
        public event ActionUpdated ActionUpdated
        {
            add => _actionGroup.ActionUpdated += value;
            remove => _actionGroup.ActionUpdated -= value;
        }
        public void Dispose() => _actionGroup.Dispose();
        public void SetError(IString message) => _actionGroup.SetError(message);
        public void SetError() => _actionGroup.SetError();
        public void Complete(bool success, IString message) => _actionGroup.Complete(success, message);
        public void Complete(IString message) => _actionGroup.Complete(message);
        public IAction AddAction(IString name) => _actionGroup.AddAction(name);
        public ICountAction AddCountAction(IString name) => _actionGroup.AddCountAction(name);
        public ICountAction AddCountAction(IString name, IString unit) => _actionGroup.AddCountAction(name, unit);
        public IProgressAction AddProgressAction(IString name) => _actionGroup.AddProgressAction(name);
        public IProgressAction AddProgressAction(IString name, IString unit) => _actionGroup.AddProgressAction(name, unit);
        public IProgressAction AddProgressAction(IString name, IString unit, uint Total) => _actionGroup.AddProgressAction(name, unit, Total);
        public IProgressAction AddProgressAction(IString name, uint Total) => _actionGroup.AddProgressAction(name, Total);
        public IActionGroup AddGroupAction(IString name) => _actionGroup.AddGroupAction(name);
        public void Restart() => _actionGroup.Restart();
        public void SetMessage(MessageSeverity severity, IString message) => ((IProcedure)_actionGroup).SetMessage(severity, message);
        public bool Equals(IAction other) => _actionGroup.Equals(other);
        #endregion


    }

    public class ActionGroupViewModel:ActionViewModel
    {
        public ActionGroupViewModel(IActionGroupHandler group):base(group)
        {
            // Children are added only from SubActionsAddedEv, so steps added before this
            // constructor runs never appear in Actions.
            _group = group;
            // The base constructor already subscribed to the updates.
            _group.SubActionsAddedEv += SubActionsAdded;
        }

        protected override void _OnActionUpdated()
        {
            base._OnActionUpdated();
            OnPropertyChanged(nameof(CurrentAction));
            _OnSubActionsUpdated();
        }

        public double TimeElapsedMs => ((IActionHandler)_group)?.TimeElapsedMs ?? 0;

        private void UpdateSubActions(IEnumerable<IEventAction> actions)
        {
            foreach (var action in actions)
            {
                _actions.Add(ActionViewModelFactory.GetViewModel(action));
            }
        }

        private void _OnSubActionsUpdated()
        {
            OnPropertyChanged(nameof(Actions));
            OnPropertyChanged(nameof(CurrentAction));
            OnPropertyChanged(nameof(NumActions));
            OnPropertyChanged(nameof(CurrentActionNum));
            OnPropertyChanged(nameof(TimeElapsedMs));
        }

        /// <summary>
        /// Runs on the thread that added the step; WPF bindings need collection changes on the UI
        /// thread.
        /// </summary>
        private void SubActionsAdded(IEnumerable<IEventAction> actions)
        {
            DispatcherHelper.CheckInvokeOnUI(
                () => UpdateSubActions(actions)
            );
            DispatcherHelper.CheckInvokeOnUI(_OnSubActionsUpdated);
        }
        public ObservableCollection<ActionViewModel> Actions => _actions;

        public IAction CurrentAction => _group.CurrentAction;

        public uint NumActions => _group.NumActions;

        public uint CurrentActionNum => _group.CurrentActionNum;

        /// <summary>
        /// Completes the handler first, so the final refresh that the base raises reads the settled
        /// Completed and Success.
        /// </summary>
        public override void FinishAction()
        {
            ((IAction)_group).Complete();
            base.FinishAction();
        }

        readonly IActionGroupHandler _group;

        private readonly ObservableCollection<ActionViewModel> _actions = new ObservableCollection<ActionViewModel>();
    }

    public class ActionViewModel: ViewModelBase, IEquatable<IAction>
    {
        private readonly IActionHandler _action;

        public string Name => _action.Name.Value;

        public string Message => _action.Message.Value;

        public double TimeElapsedMs => _action.TimeElapsedMs;

        public void StartAction()
        {
            _action.ActionUpdated += ActionUpdated;
            _updateTimer.Elapsed += _updateTimer_Elapsed;
        }

        private void _updateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            DispatcherHelper.CheckInvokeOnUI(
                () => _OnActionUpdated()
            );
        }

        public virtual void FinishAction()
        {
            ActionUpdated(true);
        }

        /// <summary>
        /// Refreshes every 100 ms and subscribes at once; with the other constructor, updates
        /// arrive only after StartAction is called.
        /// </summary>
        public ActionViewModel(IActionHandler action) : this(action, 100)
        {
            StartAction();
        }

        /// <summary>
        /// Because AutoReset is false, the timer turns itself off after each Elapsed, so Enabled
        /// tells whether a throttle interval is running.
        /// </summary>
        private readonly System.Timers.Timer _updateTimer = new System.Timers.Timer { AutoReset = false, Enabled = false };
        public ActionViewModel(IActionHandler action, double updateInterval)
        {
            _action = action;
            _updateTimer.Interval = updateInterval;
        }

        /// <summary>
        /// Success and Message are raised only on completion, so a message set while the step runs
        /// shows up when the step completes.
        /// </summary>
        protected virtual void _OnActionUpdated()
        {
            OnPropertyChanged(nameof(TimeElapsedMs));
            OnPropertyChanged(nameof(Completed));
            if(Completed)
            {
                OnPropertyChanged(nameof(Success));
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// An update that is not final refreshes only when no interval is running, and then starts
        /// one; the Elapsed refresh catches up on the updates skipped in between. Example: updates
        /// at 0, 30 and 60 ms refresh at 0 ms and again at 100 ms, showing the 60 ms state.
        /// </summary>
        private void ActionUpdated(bool completed)
        {
            if(completed || !_updateTimer.Enabled)
            {
                DispatcherHelper.CheckInvokeOnUI(() => _OnActionUpdated());
                _updateTimer.Start();
            }
        }
        #region IAction
        public bool Equals(IAction other) => _action.Equals(other);

        public bool Completed => _action.Completed;
        public bool? Success => _action.Success;
        #endregion
    }

    public static class ActionViewModelFactory
    {
        /// <summary>
        /// A group handler is also an IActionHandler, so IActionHandler must be tested last or a
        /// group would get a plain view model.
        /// </summary>
        public static ActionViewModel GetViewModel(IAction action)
        {
            if (action is IActionGroupHandler groupHandler)
            {
                return new ActionGroupViewModel(groupHandler);
            }
            else if (action is IProgressActionHandler progressHandler)
            {
                return new ProgressActionViewModel(progressHandler);
            }
            else if(action is ICountActionHandler countHandler)
            {
                return new CountActionViewModel(countHandler);
            }
            else if (action is IActionHandler actionHandler)
            {
                return new ActionViewModel(actionHandler);
            }
            else
            {
                throw new ArgumentException("Unsupported action type");
            }
        }
    }
}
