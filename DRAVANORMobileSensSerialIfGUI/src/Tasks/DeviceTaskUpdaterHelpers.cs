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
    /// Extension methods that run a job through the firmware updater channel only while the device
    /// is in updater mode; otherwise they report closed or disconnected instead.
    /// </summary>
    public static class DeviceTaskUpdaterHelpers
    {
        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The started async task that executes the given <paramref name="task"/>.</returns>
        public static Task ExecuteUpdater
            (this IDeviceTaskHandler handler, Func<UpdaterProtocol, CancellationToken, Task> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                // A null or stopped handler yields a faulted task without queueing anything.
                return Task.FromException(new DeviceClosedException());
            }
            // A device not in updater mode yields a faulted task with a closed error.
            return handler.Execute((device, b) => device.IsUpdater ? task(device.UpdaterProto, b) : Task.FromException(new DeviceClosedException()), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="complete">The action that is invoked after the task was completed or failed.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The started async task that executes the given <paramref name="task"/>.</returns>
        public static Task ExecuteUpdater
            (this IDeviceTaskHandler handler, Func<UpdaterProtocol,  CancellationToken, Task> task, Action<Result<SerialIfError>> complete, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                // The callback runs synchronously before the completed task is returned.
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            return handler.Execute(async (device, b) =>
            {
                if (device.IsUpdater)
                {
                    // An exception from the job propagates through the returned task and the
                    // complete callback is not invoked.
                    await task(device.UpdaterProto, b);
                  #pragma warning disable S2674
                  // Ok is only reported after the updater job finished without throwing.
                  complete(Result<SerialIfError>.Ok);
                }
                else
                {
                  // A device that is not in updater mode when the job runs is reported as
                  // Disconnected.
                  complete(SerialIfError.Disconnected);
                }
                #pragma warning restore S2674
            }, token);
        }
        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <typeparam name="T">Type of task result</typeparam>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="complete">The action that is invoked after the task was completed or failed.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The started async task that executes the given <paramref name="task"/>.</returns>
        public static Task ExecuteUpdater<T>
            (this IDeviceTaskHandler handler, Func<UpdaterProtocol, CancellationToken, Task<Result<T, SerialIfError>>> task, Action<Result<T, SerialIfError>> complete, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            return handler.Execute(async (device, b) =>
            {
                if (device.IsUpdater)
                {
                    var result = await task(device.UpdaterProto, b);
                    // The job's result is forwarded as is, including its own errors.
                    complete(result);
                }
                else
                {
                    complete(SerialIfError.Disconnected);
                }
            }, token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<SerialIfError>> ExecuteUpdater
            (this IDeviceTaskHandler handler, Func<UpdaterProtocol, CancellationToken, Task<Result<SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                // This overload reports a stopped handler as Disconnected, while its siblings use
                // Closed.
                return Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected));
            }
            // The updater check runs inside the queued job, so it uses the device state at
            // execution time.
            return handler.Execute(
                (device, b) => device.IsUpdater ? task(device.UpdaterProto, b) : Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <typeparam name="T">Type of task result</typeparam>
        /// <param name="handler">The task handler.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<T, SerialIfError>> ExecuteUpdater<T>
            (this IDeviceTaskHandler handler, Func<UpdaterProtocol, CancellationToken, Task<Result<T, SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Closed));
            }
            return handler.Execute(
                (device, b) => device.IsUpdater ? task(device.UpdaterProto, b) : Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <param name="handler">The task handler.</param>
        /// <param name="title">The title that will be shown in the task.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<SerialIfError>> ExecuteUpdater
            (this IDeviceTaskHandler handler, IString title, Func<UpdaterProtocol, CancellationToken, IActionGroup, Task<Result<SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Closed));
            }
            // The title is handed to the handler for display, and the action group it supplies is
            // passed on to the job.
            return handler.Execute(title,
                (device, b, group) => device.IsUpdater ? task(device.UpdaterProto, b, group) : Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }

        /// <summary>
        /// Execute the given <paramref name="task"/> with the <see cref="UpdaterProtocol"/> of the device, if the device is an updater.
        /// </summary>
        /// <typeparam name="T">Type of task result</typeparam>
        /// <param name="handler">The task handler.</param>
        /// <param name="title">The title that will be shown in the task.</param>
        /// <param name="task">The task.</param>
        /// <param name="token">The cancellation token for the task</param>
        /// <returns>The task.</returns>
        public static Task<Result<T, SerialIfError>> ExecuteUpdater<T>
            (this IDeviceTaskHandler handler, IString title, Func<UpdaterProtocol,  CancellationToken, IActionGroup, Task<Result<T, SerialIfError>>> task, CancellationToken? token)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Closed));
            }
            return handler.Execute(title,
                (device, b, group) => device.IsUpdater ? task(device.UpdaterProto, b, group) : Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Disconnected)), token);
        }
    }
}
