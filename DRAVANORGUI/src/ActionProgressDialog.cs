using System;
using System.Threading.Tasks;
using System.Windows;

namespace DRAVANOR.GUI
{
    static public class AsyncWindowExtension
    {
        /// <summary>
        /// Show window as modal dialog with synchron return
        /// </summary>
        /// <param name="self"></param>
        static public Task<bool?> ShowDialogAsync(this Window self)
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            TaskCompletionSource<bool?> tcs = new TaskCompletionSource<bool?>();
            // ShowDialog is queued on the dispatcher, so this method returns at once and the task
            // finishes only when the window closes.
            self.Dispatcher.BeginInvoke(new Action(() => tcs.SetResult(self.ShowDialog())));

            return tcs.Task;
        }
    }



    /// <summary>
    ///   ActionProgressDlg
    /// 
    /// Interface for dialog class ActionProgressDlg
    /// </summary>
    public static class ActionProgressDialog
    {
        /// <summary>
        /// Show dialog while execution of long running task
        /// </summary>
        /// <typeparam name="T">Result value of task</typeparam>
        /// <param name="t">task to execute</param>
        /// <param name="actionVM">wiewmodel as data source of the dialog view</param>
        static public async Task<T> ShowDialogAsync<T>(Task<T> t, ActionDialogViewModel actionVM, bool keepOpen = false, TimeSpan? updateIntervall = null)
        {
            ActionProgressDialogView _dialog = new ActionProgressDialogView(actionVM)
            {
                Owner = WindowHandler.Instance.ActiveWindow
            };

            Task<bool?> _dialogTask = _dialog.ShowDialogAsync();
            try
            {
                // The dialog stays open until the view model is completed. Awaiting the dialog
                // task means this method waits for the window to close before returning.
                T result = await t;
                actionVM.Complete(true);
                await _dialogTask;
                return result;
            }
            catch
            {
                // On failure the view model is still completed, with false, so the dialog can
                // close before the exception is rethrown.
                actionVM.Complete(false);
                await _dialogTask;
                throw;
            }
            finally
            {
                _dialog.Close();
            }
        }

        /// <summary>
        /// Show dialog while execution of long running task
        /// </summary>
        /// <param name="t">task to execute</param>
        /// <param name="actionVM">wiewmodel as data source of the dialog view</param>
        static public async Task ShowDialogAsync(Task t, ActionDialogViewModel actionVM, bool keepOpen = false, TimeSpan? updateIntervall = null)
        {
            ActionProgressDialogView _dialog = new ActionProgressDialogView(actionVM)
            {
                Owner = WindowHandler.Instance.ActiveWindow
            };

            Task<bool?> _dialogTask = _dialog.ShowDialogAsync();
            try
            {
                await t;
                // FinishAction is run on the UI thread, and an exception from the task skips it
                // and goes straight to finally.
                DispatcherHelper.CheckBeginInvokeOnUI(() => actionVM.FinishAction());
                await _dialogTask;
            }
            finally
            {
                _dialog.Close();
            }
        }

        /// <summary>
        /// Show dialog while execution of long running and synron task
        /// </summary>
        /// <param name="action">action to execute</param>
        /// <param name="actionVM">wiewmodel as data source of the dialog view</param>
        static public void ShowDialog(Action action, ActionDialogViewModel actionVM, bool keepOpen = false, TimeSpan? updateIntervall = null)
        {
            ActionProgressDialogView _dialog = new ActionProgressDialogView(actionVM)
            {
                Owner = WindowHandler.Instance.ActiveWindow
            };
            // The action runs synchronously on the UI thread inside Loaded, so the progress bar
            // may not animate while it works.
            _dialog.Loaded += (sender, e) =>
            {
                action();
                // As in the async variant: completes the group and, on success, closes the dialog
                // after the delay.
                actionVM.FinishAction();
            };
            _dialog.ShowDialog();
        }

    }
}
