using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Base class of an action group step whose work runs synchronously.
    /// </summary>
    public abstract class StepNavigationActionGroupSyncStepViewModel : StepNavigationActionGroupStepViewModel
    {
        protected StepNavigationActionGroupSyncStepViewModel(IString title) : base(title)
        {
        }

        protected abstract StepNavigationStepResult Execute(IActionGroup actionGroup);

        protected sealed override Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token)
        {
            return Task.FromResult(Execute(actionGroup));
        }
    }
}
