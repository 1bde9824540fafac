using System;
using System.Threading;
using System.Threading.Tasks;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks
{
    /// <summary>
    /// Base of the commands that queue a job on the device of a <see cref="IDeviceTaskHandlerProvider"/>:
    /// enabled while the provider has a device and the optional check holds, refreshed by the
    /// provider's CanExecuteChanged. The command parameter is ignored.
    /// </summary>
    public abstract class DeviceTaskCommandBase : RelayCommandBase
    {
        protected DeviceTaskCommandBase(IDeviceTaskHandlerProvider provider, Func<bool>? canExecute)
            : base(provider)
        {
            Provider = provider;
            _CanExecute = canExecute;
        }

        protected IDeviceTaskHandlerProvider Provider { get; }

        private Func<bool>? _CanExecute;

        public override bool CanExecute(object? parameter)
            => Provider.HasDevice && (_CanExecute?.Invoke() ?? true);

        public override async void Execute(object? parameter)
            => await ExecuteAsync();

        /// <summary>
        /// Queues the job if the command can execute; the task ends with the job.
        /// </summary>
        public Task ExecuteAsync()
        {
            if (!CanExecute(null) || Provider.TaskHandler is null)
            {
                return Task.CompletedTask;
            }
            return Run(Provider.TaskHandler);
        }

        protected abstract Task Run(IDeviceTaskHandler handler);

        public override void Destroy()
        {
            _CanExecute = () => false;
        }
    }

    /// <summary>
    /// Runs a job with the device object.
    /// </summary>
    public class DeviceTaskCommand : DeviceTaskCommandBase
    {
        private readonly Func<MobileSens, CancellationToken, Task> _Execute;

        public DeviceTaskCommand(IDeviceTaskHandlerProvider provider, Func<MobileSens, CancellationToken, Task> execute, Func<bool>? canExecute = null)
            : base(provider, canExecute)
        {
            _Execute = execute;
        }

        protected override Task Run(IDeviceTaskHandler handler) => handler.Execute(_Execute);
    }

    /// <summary>
    /// Runs a job with the application protocol (device in service mode).
    /// </summary>
    public class DeviceTaskApplCommand : DeviceTaskCommandBase
    {
        private readonly Func<ApplicationProtocol, CancellationToken, Task> _Execute;

        public DeviceTaskApplCommand(IDeviceTaskHandlerProvider provider, Func<ApplicationProtocol, CancellationToken, Task> execute, Func<bool>? canExecute = null)
            : base(provider, canExecute)
        {
            _Execute = execute;
        }

        protected override Task Run(IDeviceTaskHandler handler) => handler.ExecuteAppl(_Execute);
    }

    /// <summary>
    /// Runs a titled job with the application protocol, handing it the job's action group.
    /// </summary>
    public class DeviceTaskApplActionCommand : DeviceTaskCommandBase
    {
        private readonly IString _Title;
        private readonly Func<ApplicationProtocol, CancellationToken, IActionGroup, Task> _Execute;

        public DeviceTaskApplActionCommand(IDeviceTaskHandlerProvider provider, IString title, Func<ApplicationProtocol, CancellationToken, IActionGroup, Task> execute, Func<bool>? canExecute = null)
            : base(provider, canExecute)
        {
            _Title = title;
            _Execute = execute;
        }

        protected override Task Run(IDeviceTaskHandler handler) => handler.ExecuteAppl(_Title, _Execute);
    }

    /// <summary>
    /// Runs a titled job with the device object, handing it the job's action group.
    /// </summary>
    public class DeviceTaskActionCommand : DeviceTaskCommandBase
    {
        private readonly IString _Title;
        private readonly Func<MobileSens, CancellationToken, IActionGroup, Task> _Execute;

        public DeviceTaskActionCommand(IDeviceTaskHandlerProvider provider, IString title, Func<MobileSens, CancellationToken, IActionGroup, Task> execute, Func<bool>? canExecute = null)
            : base(provider, canExecute)
        {
            _Title = title;
            _Execute = execute;
        }

        protected override Task Run(IDeviceTaskHandler handler) => DeviceTaskHelpers.Execute(handler, _Title, _Execute);
    }
}
