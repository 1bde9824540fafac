namespace DRAVANOR.MobileSens.SerialIf.Tasks
{
    /// <summary>
    /// A queue that runs jobs on one device one at a time.
    /// </summary>
    public interface IDeviceTaskHandler : IMobileSenseDeviceHandler
    {
        bool IsRunning { get; }

        Task Execute(Func<MobileSens, CancellationToken, Task> task, CancellationToken? token = null);

        Task<T> Execute<T>(Func<MobileSens, CancellationToken, Task<T>> task, CancellationToken? token = null);

        /// <summary>
        /// Runs a job shown under <paramref name="title"/>; the job reports its steps to the action group it is handed.
        /// </summary>
        Task Execute(IString title, Func<MobileSens, CancellationToken, IActionGroup, Task> task, CancellationToken? token = null);

        /// <inheritdoc cref="Execute(IString, Func{MobileSens, CancellationToken, IActionGroup, Task}, CancellationToken?)"/>
        Task<T> Execute<T>(IString title, Func<MobileSens, CancellationToken, IActionGroup, Task<T>> task, CancellationToken? token = null);

        void Abort();
    }
}
