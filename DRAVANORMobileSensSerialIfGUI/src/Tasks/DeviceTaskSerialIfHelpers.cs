using System;
using System.Collections.Frozen;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using OxyPlot;
using OxyPlot.Series;

using DRAVANOR;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.Plot.GUI;
using DRAVANOR.SerialIf;
using DRAVANOR.Device;
using DRAVANOR.SerialIf.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks
{
    /// <summary>
    /// Extension methods that run a job on the device's serial link only while the handler is
    /// running and the device is open; otherwise they report the closed or disconnected state
    /// instead of running the job.
    /// </summary>
    public static class DeviceTaskSerialIfHelpers
    {
        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The started async task that executes the given <paramref name="task"/>.</returns>
        public static Task ExecuteSerialIf
            (this IDeviceTaskHandler handler, Func<SerialIfProtocol, CancellationToken, Task> task, CancellationToken? token)
        {
            // A null or stopped handler fails fast without queueing anything, so callers awaiting
            // the task observe a faulted task.
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromException(new DeviceClosedException());
            }
            // A device that closed before the job ran yields a cancelled task rather than a fault,
            // which is distinct from the handler-not-running case.
            return handler.Execute((device, b) => device.IsOpen ? task(device.SerialIf, b) : Task.FromCanceled(new CancellationToken(true)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="complete">The action that is invoked after the task was completed or failed.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The started async task that executes the given <paramref name="task"/>.</returns>
        public static Task ExecuteSerialIf
            (this IDeviceTaskHandler handler, Func<SerialIfProtocol, CancellationToken, Task> task, Action<Result<SerialIfError>> complete, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                // The callback runs synchronously on the caller's thread here, before any task is
                // returned.
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            // Exceptions from the job skip the complete callback and surface only through the
            // returned task.
            return handler.Execute(async (device, b) =>
            {
                if (device.IsOpen)
                {
                    await task(device.SerialIf, b);
                  // Ok is reported only after the job finished without throwing.
                  complete(Result<SerialIfError>.Ok);
                }
                else
                {
                  // The device closed between queueing and execution, so this is reported as
                  // Disconnected rather than Closed.
                  complete(SerialIfError.Disconnected);
                }
            }, token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <typeparam name="T">Type of task result</typeparam>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="complete">The action that is invoked after the task was completed or failed.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The started async task that executes the given <paramref name="task"/>.</returns>
        public static Task ExecuteSerialIf<T>
            (this IDeviceTaskHandler handler, Func<SerialIfProtocol, CancellationToken, Task<Result<T, SerialIfError>>> task, Action<Result<T, SerialIfError>> complete, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            return handler.Execute(async (device, b) =>
            {
                if (device.IsOpen)
                {
                    var result = await task(device.SerialIf, b);
                    // The job's own result, success or error, is passed through unchanged.
                    complete(result);
                }
                else
                {
                    complete(SerialIfError.Disconnected);
                }
            }, token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<SerialIfError>> ExecuteSerialIf
            (this IDeviceTaskHandler handler, Func<SerialIfProtocol, CancellationToken, Task<Result<SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                // This overload reports a stopped handler as Disconnected, while the other
                // result-returning overloads use Closed.
                return Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected));
            }
            // The open check happens inside the queued job, so it reflects the device state when
            // the job runs, not when it was submitted.
            return handler.Execute((device, b) => device.IsOpen ? task(device.SerialIf, b) : Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <typeparam name="T">Type of task result</typeparam>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<T, SerialIfError>> ExecuteSerialIf<T>
            (this IDeviceTaskHandler handler, Func<SerialIfProtocol, CancellationToken, Task<Result<T, SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Closed));
            }
            return handler.Execute((device, b) => device.IsOpen ? task(device.SerialIf, b) : Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="title">The title that will be shown in the task.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<SerialIfError>> ExecuteSerialIf
            (this IDeviceTaskHandler handler, IString title, Func<SerialIfProtocol, CancellationToken, IActionGroup, Task<Result<SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Closed));
            }
            // The action group passed by the handler for the titled task is forwarded to the job
            // unchanged.
            return handler.Execute(title, (device, b, group) => device.IsOpen ? task(device.SerialIf, b, group) : Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="SerialIfProtocol"/> of the device, if the device is open.
        /// </summary>
        /// <typeparam name="T">Type of task result</typeparam>
        /// <param name="handler">The task handler.</param>
        /// <param name="title">The title that will be shown in the task.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<T, SerialIfError>> ExecuteSerialIf<T>
            (this IDeviceTaskHandler handler, IString title, Func<SerialIfProtocol, CancellationToken, IActionGroup, Task<Result<T, SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Closed));
            }
            return handler.Execute(title, (device, b, group) => device.IsOpen ? task(device.SerialIf, b, group) : Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }
    }
}
