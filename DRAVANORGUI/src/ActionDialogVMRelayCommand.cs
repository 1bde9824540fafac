using System;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Command with a parameter of type T whose action runs inside an action dialog titled
    /// <c>title</c>: the action reports its steps to the dialog's action group, and the dialog
    /// shows them until it closes.
    /// </summary>
    public class ActionDialogVMRelayCommand<T> : RelayCommand<T>
    {
        public ActionDialogVMRelayCommand(IString title, Action<IActionGroup, T> execute)
            : base(parameter => Run(title, execute, parameter))
        { }

        private static void Run(IString title, Action<IActionGroup, T> execute, T parameter)
        {
            using ActionDialogViewModel actionDlgVM = new ActionDialogViewModel(title);
            actionDlgVM.Wait(() => execute(actionDlgVM, parameter));
        }
    }
}
