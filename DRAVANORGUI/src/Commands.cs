/*
 * ICommand implementations built from delegates, plus small wrappers that tie a command to an
 * element's Loaded event or a window's Closed event. RelayCommandBase supplies the
 * CanExecuteChanged plumbing: subscribers are registered both with CommandManager.RequerySuggested
 * and with a private event that an optional ICanExecuteChangedSource, or a direct
 * OnCanExecuteChanged call, can raise. RelayCommand and RelayCommand<T> run their action only when
 * their predicate allows it, and Destroy swaps both delegates for defaults. The helper extensions
 * create a wrapper, bind it and return it, so the caller can dispose it to detach the handler.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DRAVANOR.GUI
{
    public class RelayCommand : RelayCommandBase
    {
        public RelayCommand(Action execute)
            : this(execute, DefaultCanExecute, null)
        { }
        /// <summary>
        /// A null canExecute is replaced by DefaultCanExecute, which leaves the command always
        /// enabled; the optional source lets outside code raise CanExecuteChanged.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute, ICanExecuteChangedSource iCanExecChangeSource = null)
            : base(iCanExecChangeSource)
        {
            _Execute = execute;
            _CanExecute = canExecute ?? DefaultCanExecute;
        }
        public override bool CanExecute(object parameter)
            => _CanExecute != null && _CanExecute();
        public override void Execute(object parameter)
            => Execute();

        /// <summary>
        /// Re-checks CanExecute so calls from code or from the event wrappers below pass through
        /// the same gate.
        /// </summary>
        public void Execute()
        {
            if (CanExecute(null))
                _Execute();
        }

        /// <summary>
        /// After Destroy the command stays enabled but does nothing, and the original delegates,
        /// with whatever they captured, are no longer referenced.
        /// </summary>
        public override void Destroy()
        {
            _CanExecute = DefaultCanExecute;
            _Execute = DefaultExecute;
        }
        private static void DefaultExecute() { }

        Action _Execute;
        Func<bool> _CanExecute;

        private event EventHandler CanExecuteChangedInternal;
    }

    public class RelayCommand<T> : RelayCommandBase
    {
        public RelayCommand(Action<T> execute)
            : this(execute, DefaultCanExecute, null)
        { }

        /// <summary>
        /// Unlike the non-generic version, a null canExecute is kept, which makes CanExecute return
        /// false.
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute, ICanExecuteChangedSource iCanExecChangeSource = null)
            : base(iCanExecChangeSource)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }
        /// <summary>
        /// The parameter is cast to T, so a null parameter with a value-type T, or an object of
        /// another type, throws here.
        /// </summary>
        public override bool CanExecute(object parameter)
            => _CanExecute != null && _CanExecute((T)parameter);

        public override void Execute(object parameter)
            => Execute((T)parameter);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _Execute(parameter);
        }
        /// <summary>
        /// Resets to the T-taking defaults declared below, leaving an enabled no-op command.
        /// </summary>
        public override void Destroy()
        {
            _CanExecute = DefaultCanExecute;
            _Execute = DefaultExecute;
        }
        private static bool DefaultCanExecute(T parameter) => true;
        private static void DefaultExecute(T parameter) { }

        Action<T> _Execute;
        Predicate<T> _CanExecute;
    }

    /// <summary>
    /// Event source whose owner raises CanExecuteChanged by calling OnCanExecuteChanged;
    /// CheckCanExecute returns false while Func is unset.
    /// </summary>
    public class CanExecuteSource : ICanExecuteChangedSource
    {
        public event CanExecuteChangeSourceEventHandler CanExecuteChanged;
        public void OnCanExecuteChanged() { CanExecuteChanged?.Invoke(); }

        public Func<bool> Func { get; set; }

        public bool CheckCanExecute()
        {
            return Func is not null && Func();
        }
    }
    public abstract class RelayCommandBase : ICommand
    {
        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);
        public abstract void Destroy();

        private void ICanExecChangeSource_CanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        private event EventHandler CanExecuteChangedInternal;
        /// <summary>
        /// Adding a handler hooks it to CommandManager.RequerySuggested, so WPF's own requery
        /// triggers it, and also to the private event raised by OnCanExecuteChanged; remove undoes
        /// both.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                CanExecuteChangedInternal += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                CanExecuteChangedInternal -= value;
            }
        }

        public void OnCanExecuteChanged()
        {
            // The handler list is read before dispatching, so subscribers added afterwards are not
            // called for this raise; only the private event is raised here, not RequerySuggested.
            EventHandler handler = CanExecuteChangedInternal;

            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    handler?.Invoke(this, EventArgs.Empty);
                });
        }

        public RelayCommandBase(ICanExecuteChangedSource iCanExecChangeSource = null)
        {
            // Each raise of the source's event reaches OnCanExecuteChanged through the private
            // forwarding method above.
            if (iCanExecChangeSource != null)
                iCanExecChangeSource.CanExecuteChanged += ICanExecChangeSource_CanExecuteChanged;
        }
        public static bool DefaultCanExecute() => true;
        public static bool DefaultCantExecute() => true;
    }

    /// <summary>
    /// Attaches an AsyncRelayCommand to an element event through caller-supplied subscribe and
    /// unsubscribe actions, so one class serves any RoutedEventHandler event.
    /// </summary>
    public class AsyncRelayCommandFrameworkElementEventHandler : IDisposable
    {
        public AsyncRelayCommandFrameworkElementEventHandler(Action<FrameworkElement, RoutedEventHandler> bindAction, Action<FrameworkElement, RoutedEventHandler> unbindAction)
        {
            BindAction = bindAction;
            UnbindAction = unbindAction;
        }

        public void Bind(FrameworkElement el, AsyncRelayCommand command)
        {
            this.El = el;
            this.Command = command;
            // HandlerAsync is passed as a method group; delegates with the same target and method
            // compare equal, which lets Unbind remove it with a fresh delegate.
            BindAction(El, HandlerAsync);
        }

        public void Dispose()
        {
            if (El is not null)
                Unbind();
        }
        public void Unbind()
        {
            // Clearing El makes Unbind and Dispose idempotent, and clearing Command makes an event
            // arriving later do nothing.
            if (El is not null)
            {
                UnbindAction(El, HandlerAsync);
                El = null;
                Command = null;
            }
        }

        /// <summary>
        /// Async void because the event handler signature returns void; the command's task is
        /// awaited inside.
        /// </summary>
        protected async void HandlerAsync(object sender, RoutedEventArgs e)
        {
            if (Command is not null)
                await Command.ExecuteAsync();
        }

        protected FrameworkElement El;

        private AsyncRelayCommand Command;
        private readonly Action<FrameworkElement, RoutedEventHandler> BindAction;
        private readonly Action<FrameworkElement, RoutedEventHandler> UnbindAction;
    }

    /// <summary>
    /// Same binding pattern as the async wrapper, for a synchronous RelayCommand.
    /// </summary>
    public class RelayCommandFrameworkElementEventHandler : IDisposable
    {
        public RelayCommandFrameworkElementEventHandler(Action<FrameworkElement, RoutedEventHandler> bindAction, Action<FrameworkElement, RoutedEventHandler> unbindAction)
        {
            BindAction = bindAction;
            UnbindAction = unbindAction;
        }

        public void Bind(FrameworkElement el, RelayCommand command)
        {
            this.El = el;
            this.Command = command;
            BindAction(El, Handler);
        }

        public void Dispose()
        {
            if (El is not null)
                Unbind();
        }
        public void Unbind()
        {
            if (El is not null)
            {
                UnbindAction(El, Handler);
                El = null;
                Command = null;
            }
        }

        protected void Handler(object sender, RoutedEventArgs e)
        {
            // Execute() applies the command's CanExecute check before running its action.
            Command?.Execute();
        }

        protected FrameworkElement El;

        private RelayCommand Command;
        private readonly Action<FrameworkElement, RoutedEventHandler> BindAction;
        private readonly Action<FrameworkElement, RoutedEventHandler> UnbindAction;
    }

    /// <summary>
    /// Window variant, since Closed takes a plain EventHandler rather than a RoutedEventHandler.
    /// </summary>
    public class RelayCommandWindowEventHandler : IDisposable
    {
        public RelayCommandWindowEventHandler(Action<Window, EventHandler> bindAction, Action<Window, EventHandler> unbindAction)
        {
            BindAction = bindAction;
            UnbindAction = unbindAction;
        }

        public void Bind(Window el, RelayCommand command)
        {
            this.El = el;
            this.Command = command;
            BindAction(El, Handler);
        }

        public void Dispose()
        {
            if (El is not null)
                Unbind();
        }
        public void Unbind()
        {
            if (El is not null)
            {
                UnbindAction(El, Handler);
                El = null;
                Command = null;
            }
        }

        protected void Handler(object sender, EventArgs e)
        {
            Command?.Execute();
        }

        protected Window El;

        private RelayCommand Command;
        private readonly Action<Window, EventHandler> BindAction;
        private readonly Action<Window, EventHandler> UnbindAction;
    }


    public static class RelayCommandHelper
    {
        /// <summary>
        /// Subscribes to Loaded; disposing the returned wrapper detaches it.
        /// </summary>
        public static AsyncRelayCommandFrameworkElementEventHandler OnLoadHandle(this FrameworkElement frameWorkEl, AsyncRelayCommand command)
        {
            AsyncRelayCommandFrameworkElementEventHandler eh = new AsyncRelayCommandFrameworkElementEventHandler((el, ev) => el.Loaded += ev, (el, ev) => el.Loaded -= ev);
            eh.Bind(frameWorkEl, command);
            return eh;
        }
        public static RelayCommandFrameworkElementEventHandler OnLoadHandle(this FrameworkElement frameWorkEl, RelayCommand command)
        {
            RelayCommandFrameworkElementEventHandler eh = new RelayCommandFrameworkElementEventHandler((el, ev) => el.Loaded += ev, (el, ev) => el.Loaded -= ev);
            eh.Bind(frameWorkEl, command);
            return eh;
        }

        /// <summary>
        /// Same pattern for Window.Closed.
        /// </summary>
        public static RelayCommandWindowEventHandler OnClosedHandle(this Window window, RelayCommand command)
        {
            RelayCommandWindowEventHandler eh = new RelayCommandWindowEventHandler((el, ev) => el.Closed += ev, (el, ev) => el.Closed -= ev);
            eh.Bind(window, command);
            return eh;
        }
    }
}
