/*
 * Runs jobs against one MobileSens device one at a time. Each Execute call wraps a delegate in a
 * device task, posts it to a buffer queue and hands back that task's Task. A single loop, started
 * by the constructor, takes jobs from the queue in order and awaits each one before taking the
 * next. One handler-wide cancellation source ties this together: every job's token is linked to
 * it, Abort cancels it, and IsRunning turns false once it is cancelled, after which Execute calls
 * end at once and the loop drains the queue. The titled overloads wrap the job in an action group
 * that is completed on success or marked as failed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;
using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.Tasks
{
    public class DeviceTaskHandler : IDeviceTaskHandler, IMobileSenseDeviceHandler
    {
        public DeviceTaskHandler(MobileSens device)
        {
            this.Device = device;
            this.cts = new CancellationTokenSource();

            // The loop starts here and runs until Abort; cts must already hold the source the loop
            // waits on.
            this.Task = RunTask();
        }

        /// <summary>
        /// Cancels the running job and every queued one; the loop then ends and marks the queued jobs
        /// cancelled.
        /// </summary>
        public void Abort()
        {
            if (!this.IsRunning)
            {
                return;
            }

            this.cts.Cancel();
        }

        /// <summary>
        /// Makes the action group a titled job reports to; by default one that only keeps the steps.
        /// </summary>
        public Func<IString, IActionGroup> ActionGroupFactory { get; set; } = title => new DeviceTaskAction(title);

        private MobileSens Device { get; }
        private Task Task { get; }
        private CancellationTokenSource cts = new CancellationTokenSource();
        private BufferBlock<IDeviceTask> Queue { get; } = new BufferBlock<IDeviceTask>();

        /// <summary>
        /// The job's source is linked to the handler's token and, if one is given, to the caller's
        /// token, so either Abort or the caller can cancel that one job.
        /// </summary>
        private CancellationTokenSource CreateTaskCancelToken(CancellationToken? token)
        {
            if (!token.HasValue)
            {
                return CancellationTokenSource.CreateLinkedTokenSource(this.cts.Token);
            }
            return CancellationTokenSource.CreateLinkedTokenSource(this.cts.Token, token.Value);
        }

        public Task Execute(Func<MobileSens, CancellationToken, Task> task, CancellationToken? token = null)
        {
            // Once Abort has run, the job is not queued and the returned task is faulted with
            // DeviceClosedException.
            if (!this.IsRunning)
            {
                return Task.FromException(new DeviceClosedException());
            }
            var t = new DeviceTask(task, CreateTaskCancelToken(token));

            // Post returns false once the queue has been completed at the end of the loop; the job
            // is then marked cancelled instead of being left pending.
            if (!DataflowBlock.Post(this.Queue, t))
            {
                t.SetCanceled();
            }
            return t.Task;
        }
        public Task<T> Execute<T>(Func<MobileSens, CancellationToken, Task<T>> task, CancellationToken? token = null)
        {
            // Unlike the non-generic overload, this one returns an already cancelled task when the
            // handler has stopped.
            if (!this.IsRunning)
            {
                return Task.FromCanceled<T>(this.cts.Token);
            }
            var t = new DeviceTask<T>(task, CreateTaskCancelToken(token));

            if (!DataflowBlock.Post(this.Queue, t))
            {
                t.SetCanceled();
            }
            return t.Task;
        }
        public Task Execute(IString title, Func<MobileSens, CancellationToken, IActionGroup, Task> task, CancellationToken? token = null)
        {
            // Reuses the generic overload; the bool only signals completion and is not visible
            // through the returned Task.
            return Execute<bool>(title, async (device, tok, group) =>
            {
                await task(device, tok, group);
                return true;
            }, token);
        }
        public Task<T> Execute<T>(IString title, Func<MobileSens, CancellationToken, IActionGroup, Task<T>> task, CancellationToken? token = null)
        {
            // The action group is made inside the job, so it exists only while the job runs on the
            // loop, and it is disposed when the job ends either way.
            return Execute(async (device, tok) =>
            {
                using IActionGroup group = this.ActionGroupFactory(title);
                try
                {
                    T result = await task(device, tok, group);
                    group.Complete();
                    return result;
                }
                catch (Exception)
                {
                    group.SetError();
                    // Rethrowing keeps the exception on the caller's task after the group has been
                    // marked as failed.
                    throw;
                }
            }, token);
        }
        [MemberNotNullWhen(true, "Task", "cts")]
        public bool IsRunning => !this.IsCancellationRequested;
        CancellationToken Token => this.cts.Token;
        public bool IsCancellationRequested => this.Token.IsCancellationRequested;
        public bool IsConnected => this.Device.IsConnected;
        /// <summary>
        /// IsOpen and MaxPayloadSize cast the device to SerialIfDeviceBaseProto, and that cast
        /// throws InvalidCastException if the device is not one.
        /// </summary>
        public bool IsOpen => ((DRAVANOR.SerialIf.SerialIfDeviceBaseProto)this.Device).IsOpen;
        public bool IsService => this.Device.IsService;
        public bool IsUpdater => this.Device.IsUpdater;
        public uint MaxPayloadSize => ((DRAVANOR.SerialIf.SerialIfDeviceBaseProto)this.Device).MaxPayloadSize;
        public IString Title => this.Device.Title;
        public Device.IBrand Brand => this.Device.Brand;
        private async Task RunTask()
        {
            while (!this.IsCancellationRequested)
            {
                IDeviceTask item;
                try
                {
                    // Cancelling the handler token ends the wait, which leaves the loop; jobs still in
                    // the queue are cancelled after it.
                    item = await DataflowBlock.ReceiveAsync(this.Queue, this.Token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                // A job whose own token or the handler's token was cancelled while it waited is
                // marked cancelled without touching the device.
                if (item.IsCancellationRequested)
                {
                    item.SetCanceled();
                    continue;
                }
                try
                {
                    // Awaiting here keeps jobs strictly one after another on the device; a failing
                    // job does not stop the loop.
                    await item.Execute(this.Device);
                }
                catch (Exception)
                {
                    //Ignored Exception
                }
            }

            // Jobs still queued after Abort end as cancelled, so nobody waits on them for ever;
            // jobs posted later are refused.
            this.Queue.Complete();
            while (this.Queue.TryReceive(out IDeviceTask? rest))
            {
                rest.SetCanceled();
            }
        }
    }
}
