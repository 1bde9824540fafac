using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Base class of a step View model which has a none async executetion
    /// </summary>
    public abstract class StepNavigationSyncStepViewModel : StepNavigationStepViewModel
    {
        protected abstract StepNavigationStepResult Execute();

        /// <summary>
        /// Sealed so derived steps implement only the synchronous Execute, whose result is wrapped
        /// in a completed task.
        /// </summary>
        protected sealed override Task<StepNavigationStepResult> ExecuteAsync(CancellationToken? token)
        {
            return Task.FromResult(Execute());
        }
    }
}
