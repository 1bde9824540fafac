using DRAVANOR.GUI.Error;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// This ViewModel manages the navigation over an array of <see cref="StepNavigationStepViewModel"/>.
    /// </summary>
    public sealed class StepNavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Constructor of the StepNavigationViewModel
        /// </summary>
        /// <param name="steps">Array of all steps to navigation over</param>
        /// <param name="waitOk">waitOk false means immediate step leave on Ok</param>
        /// <param name="allowGoLast">true means use can jump to last step ok ok is last step reached</param>
        /// <param name="allowGoFirst">true means use can jump to first step if cancel or ok is last step reached</param>
        public StepNavigationViewModel(StepNavigationStepViewModel[] steps, bool waitOk, bool allowGoLast = false, bool allowGoFirst = false)
        {
            // Steps must not be empty, because Step indexes Steps[StepIdx] even before the first
            // step runs.
            Steps = steps;
            CmdPrevious = new RelayCommand(
                execute: OnPrevious,
                canExecute: () => CanPrevious,
                iCanExecChangeSource: this);

            CmdNext = new RelayCommand(
                execute: OnNext,
                canExecute: () => CanNext,
                iCanExecChangeSource: this);

            CmdCancel = new RelayCommand(
                execute: OnCancel,
                canExecute: () => CanCancel,
                iCanExecChangeSource: this);

            CmdOk = new RelayCommand(
                execute: OnOk,
                canExecute: () => CanOk,
                iCanExecChangeSource: this);

            WaitOk = waitOk;
        }

        public RelayCommand CmdNext { get; }
        public RelayCommand CmdPrevious { get; }
        public RelayCommand CmdCancel { get; }
        public RelayCommand CmdOk { get; }


        public StepNavigationStepViewModel Step => Steps[StepIdx];

        public int StepIdx
        {
            get => _StepIdx;
            set {
                // Detach from the old step before the index moves, so only the current step's
                // events refresh the commands.
                Step.CanExecuteChanged -= Step_CanExecuteChanged;
                Step.LeaveError.PropertyChanged -= LeaveError_PropertyChanged;
                _StepIdx = value;
                Step.LeaveError.PropertyChanged += LeaveError_PropertyChanged;
                Step.CanExecuteChanged += Step_CanExecuteChanged;

                // Every property below depends on Step, so all must be raised after each index
                // change.
                OnPropertyChanged(nameof(StepIdx));
                OnPropertyChanged(nameof(LeaveError));
                OnPropertyChanged(nameof(IsLeaveValid));
                OnPropertyChanged(nameof(CanNext));
                OnPropertyChanged(nameof(CanPrevious));
                OnPropertyChanged(nameof(CanCancel));
                OnPropertyChanged(nameof(Step));
                OnCanExecuteChanged();
            }
        }

        private void LeaveError_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        private void Step_CanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        public bool IsSuccess {
            get => _IsSuccess;
            set => SetExecuteProperty(ref _IsSuccess, value);
        }

        public IErrorCollection LeaveError => Step.LeaveError;
        public bool IsLeaveValid => LeaveError.HasNoError;

        /// <summary>
        /// True only while a completion source exists and no action has been set on it, that is,
        /// while the wizard waits for the user.
        /// </summary>
        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool IsWaitingAvailable => NextActionTCS != null && NextActionTCS.Task.IsCompleted == false;

        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool IsWaitingNext => IsWaitingAvailable && IsLastStep == false;

        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool IsWaitingOk => IsWaitingAvailable && IsLastStep;

        private bool IsLastStep => StepIdx >= NumSteps - 1;

        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool CanNext => IsWaitingNext && StepIdx < Steps.Length && IsLeaveValid && IsSuccess;

        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool CanPrevious => IsWaitingAvailable && StepIdx > 0 && Step.AllowBack && IsLeaveValid && IsSuccess;

        /// <summary>
        /// Cancel is also offered after any failed step result, so a failed step cannot leave the
        /// user without a way out.
        /// </summary>
        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool CanCancel => IsWaitingAvailable && (Step.AllowCancel || !IsSuccess);

        [MemberNotNullWhen(true, nameof(NextActionTCS))]
        private bool CanOk => IsWaitingOk && IsLeaveValid && IsSuccess;

        public int NumSteps => Steps.Length;
        public StepNavigationStepViewModel[] Steps { get; }

        private enum NextAction { Ok, Cancel, Next, Previous }

        private readonly bool WaitOk;

        private int _StepIdx;
        private bool _IsSuccess = true;
        private TaskCompletionSource<NextAction>? _NextActionTCS;

        /// <summary>
        /// This function is used to set the current step and wait for a next action (ok, cancel,-,-)
        /// </summary>
        /// <returns>false on cancel</returns>
        public async Task<bool> ExecuteAsync()
        {
            // to prevent deadlocks the async execution of StepCalls will run in background threads
            // the UI get updated by the property messages
            int step = 0;
            while (true)
            {
                // Each pass runs one step and waits for how to continue; step is the loop index
                // and may differ from StepIdx when a step is skipped.
                NextAction next = await ExecuteStepAsync(step);

                if (next == NextAction.Cancel)
                    return false;


                if (next == NextAction.Next)
                {
                    step++;
                }
                else if (next == NextAction.Previous && step > 0)
                {
                    step--;
                }
                else if (next == NextAction.Ok && step >= NumSteps - 1)
                {
                    return true;
                }
                else
                {
                    break;
                }
            }
            // Reached on Ok before the last step or on Previous at the first step.
            throw new IOException("Invalid next Action");
        }

        private async Task<NextAction> ExecuteStepAsync(int step)
        {
            // The step is started before StepIdx moves, so an invalid step never becomes current.
            Task<StepNavigationStepResult>? task = Steps[step].ExecuteStepAsync(null);
            if (task == null)
                return step >= NumSteps - 1 ? NextAction.Ok : NextAction.Next;

            // Set after starting the step; the yield at the start of the step lets the view show
            // it before long work runs.
            StepIdx = step;

            var taskRes = await task;
            return await NextActionAsync(taskRes);
        }

        private async Task<NextAction> NextActionAsync(StepNavigationStepResult taskRes)
        {
            switch (taskRes)
            {
                case StepNavigationStepResult.Ok:
                    // Auto-advance: a step that does not wait and has no leave errors moves on. On
                    // the last step, WaitOk false also finishes without a click.
                    if (Step.WaitNext == false && IsLeaveValid)
                    {
                        return IsLastStep ? NextAction.Ok : NextAction.Next;
                    }
                    else if (IsLastStep && WaitOk == false && IsLeaveValid)
                    {
                        return NextAction.Ok;
                    }
                    break;
                // Back to the step before without marking a failure; the first step has none, so
                // the wizard is left as on cancel.
                case StepNavigationStepResult.GoBack:
                    return StepIdx > 0 ? NextAction.Previous : NextAction.Cancel;
                // Any other result marks the wizard failed, which disables Next, Previous and Ok
                // and enables Cancel; Abort exits at once.
                default:
                    IsSuccess = false;
                    if (taskRes == StepNavigationStepResult.Abort)
                        return NextAction.Cancel;
                    break;
            }

            // Same lock as OnNextAction, so a click cannot complete a completion source while it
            // is being replaced.
            lock (this)
            {
                NextActionTCS = new TaskCompletionSource<NextAction>();
            }

            NextAction next = await NextActionTCS.Task;

            lock (this)
            {
                NextActionTCS = null;
            }
            return next;
        }

        private TaskCompletionSource<NextAction>? NextActionTCS
        {
            get => _NextActionTCS;
            set
            {
                // Setting or clearing the source changes every Can* value, so the commands are
                // refreshed here.
                SetExecuteProperty(ref _NextActionTCS, value, nameof(NextActionTCS));
                OnPropertyChanged(nameof(IsWaitingNext));
                OnPropertyChanged(nameof(CanNext));
                OnPropertyChanged(nameof(CanPrevious));
                OnPropertyChanged(nameof(CanCancel));
            }
        }

        private void OnNext()
        {
            // Checked again because the state can change between the command's CanExecute query
            // and the click.
            if (CanNext)
                OnNextAction(NextAction.Next);
        }

        private void OnPrevious()
        {
            if (CanPrevious)
                OnNextAction(NextAction.Previous);
        }

        private void OnCancel()
        {
            if (CanCancel)
                OnNextAction(NextAction.Cancel);
        }

        private void OnOk()
        {
            if (CanOk)
                OnNextAction(NextAction.Ok);
        }

        private void OnNextAction(NextAction nextAction)
        {
            // to prevent deadlocks the async execution of StepCalls will run in background threads, lock in main thread
            lock (this)
            {
                // The source may already be completed or cleared; setting its result a second time
                // would throw.
                if (IsWaitingAvailable == false)
                    return;
                NextActionTCS.SetResult(nextAction);
            }
        }
    }
}
