using System;
using System.Threading.Tasks;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Command whose action returns a task; the command parameter is ignored. A null canExecute
    /// falls back to always true.
    /// </summary>
    public class AsyncRelayCommand : RelayCommandBase
    {
        public AsyncRelayCommand(Func<Task> execute, ICanExecuteChangedSource? iCanExecChangeSource)
            : this(execute, null, iCanExecChangeSource)
        { }

        public AsyncRelayCommand(Func<Task> execute, Func<bool>? canExecute, ICanExecuteChangedSource? iCanExecChangeSource = null)
            : base(iCanExecChangeSource)
        {
            _Execute = execute;
            _CanExecute = canExecute ?? DefaultCanExecute;
        }

        public override bool CanExecute(object? parameter)
            => _CanExecute();

        /// <summary>
        /// Called by WPF: the task is awaited here, so an exception of the action reaches the
        /// dispatcher like one of a plain command.
        /// </summary>
        public override async void Execute(object? parameter)
            => await ExecuteAsync();

        /// <summary>
        /// Runs the action if CanExecute is true; the returned task ends with the action.
        /// </summary>
        public async Task ExecuteAsync()
        {
            if (CanExecute(null))
                await _Execute();
        }

        /// <summary>
        /// Swaps in no-op delegates so a destroyed command can still be invoked and does nothing.
        /// </summary>
        public override void Destroy()
        {
            _CanExecute = DefaultCanExecute;
            _Execute = DefaultExecute;
        }
        private static Task DefaultExecute() => Task.CompletedTask;

        Func<Task> _Execute;
        Func<bool> _CanExecute;
    }
}
