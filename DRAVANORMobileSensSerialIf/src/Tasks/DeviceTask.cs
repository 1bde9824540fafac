/*
 * Runs a job against a MobileSens device as a queued task: Execute calls the job with the token of
 * the given CancellationTokenSource and completes Task with its result, a cancellation or its
 * exception. SetCanceled ends Task as cancelled without running the job, and both paths dispose
 * the token source.
 */
namespace DRAVANOR.MobileSens.SerialIf.Tasks
{
    /// <summary>
    /// A job without result; <see cref="DeviceTask{T}.Task"/> ends with the job.
    /// </summary>
    public class DeviceTask : DeviceTask<bool>
    {
        public DeviceTask(Func<MobileSens, CancellationToken, Task> job, CancellationTokenSource cts)
            : base(async (device, token) =>
            {
                // The job's Task is awaited so that its exception or cancellation reaches Execute;
                // true only marks completion.
                await job(device, token);
                return true;
            }, cts)
        {
        }
    }

    /// <summary>
    /// A job with a result of type <typeparamref name="T"/>.
    /// </summary>
    public class DeviceTask<T> : IDeviceTask
    {
        private readonly Func<MobileSens, CancellationToken, Task<T>> _Job;
        private readonly CancellationTokenSource _Cts;
        /// <summary>
        /// Continuations of Task run asynchronously, so code awaiting it does not run inline within
        /// Execute or SetCanceled.
        /// </summary>
        private readonly TaskCompletionSource<T> _Tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public DeviceTask(Func<MobileSens, CancellationToken, Task<T>> job, CancellationTokenSource cts)
        {
            _Job = job;
            _Cts = cts;
        }

        public Task<T> Task => _Tcs.Task;

        public bool IsCancellationRequested => _Cts.IsCancellationRequested;

        public void SetCanceled()
        {
            _Tcs.TrySetCanceled(_Cts.Token);
            _Cts.Dispose();
        }

        public async Task Execute(MobileSens device)
        {
            try
            {
                _Tcs.TrySetResult(await _Job(device, _Cts.Token));
            }
            catch (OperationCanceledException)
            {
                _Tcs.TrySetCanceled(_Cts.Token);
            }
            catch (Exception ex)
            {
                _Tcs.TrySetException(ex);
            }
            finally
            {
                _Cts.Dispose();
            }
        }
    }
}
