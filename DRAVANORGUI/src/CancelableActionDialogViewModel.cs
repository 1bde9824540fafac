/*
 * Action dialog view model that owns a cancellation token source, hands its token to the work it
 * shows, and cancels that token when the user presses Cancel.
 */
using DRAVANOR.Progress;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    public class CancelableActionDialogViewModel : ActionDialogViewModel
    {
        public CancellationToken Token => cancellationTokenSource.Token;
        public override bool AllowCancel => true;
        public override bool AllowOk => _AllowOk;

        protected override async Task OnCancelAsync()
        {
            // Cancellation is requested before the base cancel logic runs.
            cancellationTokenSource.Cancel();
            await base.OnCancelAsync();
        }
        public static async Task ShowDialogAsync(IString title, Func<IActionGroup, CancellationToken, Task> execute, bool allowOk = true)
        {
            using CancelableActionDialogViewModel actionDlgVM = new CancelableActionDialogViewModel(title, allowOk);
            // execute starts here, with the dialog as its action group and the dialog's token,
            // before WaitAsync receives the resulting task; the using declaration disposes the
            // dialog once that wait completes.
            await actionDlgVM.WaitAsync(execute(actionDlgVM, actionDlgVM.Token));
        }
        public CancelableActionDialogViewModel(IString name, bool allowOk = true) : base(name)
        {
            this._AllowOk = allowOk;
            cancellationTokenSource = new CancellationTokenSource();
        }
        private readonly CancellationTokenSource cancellationTokenSource;

        private readonly bool _AllowOk;
    }
}
