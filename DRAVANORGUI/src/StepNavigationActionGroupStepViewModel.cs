using DRAVANOR.Progress;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Base class of a step whose work reports to an action group; the view
    /// <see cref="StepNavigationActionGroupStepView"/> shows the group while the step runs.
    /// </summary>
    public abstract class StepNavigationActionGroupStepViewModel : StepNavigationStepViewModel
    {
        protected StepNavigationActionGroupStepViewModel(IString title)
        {
            Title = title;
        }

        public IString Title { get; }

        private ActionGroupViewModel? _Group;
        /// <summary>
        /// The group of the last run; each run (also after going back) starts a new one.
        /// </summary>
        public ActionGroupViewModel? Group
        {
            get => _Group;
            private set => SetProperty(ref _Group, value);
        }

        /// <summary>
        /// Runs the work with a new group and completes the group with the step's success.
        /// </summary>
        protected sealed override async Task<StepNavigationStepResult> ExecuteAsync(CancellationToken? token)
        {
            ActionGroup group = new(Title);
            Group = new ActionGroupViewModel(group);
            StepNavigationStepResult result;
            try
            {
                result = await ExecuteAsync(group, token);
            }
            catch
            {
                group.SetError();
                throw;
            }
            group.Complete(result == StepNavigationStepResult.Ok);
            return result;
        }

        protected abstract Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token);
    }
}
