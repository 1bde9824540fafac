using DRAVANOR.GUI.Error;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Base class of all view models of a step in a <see cref="StepNavigationViewModel"/>
    /// </summary>
    public abstract class StepNavigationStepViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns null instead of a task when IsValid is false; the wizard then skips this step
        /// without ever making it current.
        /// </summary>
        public Task<StepNavigationStepResult>? ExecuteStepAsync(CancellationToken? token)
        {
            if (!IsValid)
                return null;

            return _ExecuteStepAsync(token);
        }

        private async Task<StepNavigationStepResult> _ExecuteStepAsync(CancellationToken? token)
        {
            // Yield to update the view before step start, because the click can trigger long running ExecuteStep
            await Task.Yield();
            return await ExecuteAsync(token);
        }

        /// <summary>
        /// By default a step does no work and reports Ok at once.
        /// </summary>
        protected virtual Task<StepNavigationStepResult> ExecuteAsync(CancellationToken? token)
        {
            return Task.FromResult(StepNavigationStepResult.Ok);
        }

        public virtual bool AllowBack => false;
        public virtual bool AllowCancel => false;
        public virtual IErrorCollection LeaveError => ErrorCollectionNever.Instance;
        /// <summary>
        /// False lets the wizard move on after an Ok result, without a click.
        /// </summary>
        public virtual bool WaitNext => true;

        protected virtual bool IsValid => true;
    }
}
