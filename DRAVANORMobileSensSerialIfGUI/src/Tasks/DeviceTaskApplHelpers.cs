using System;
using System.Threading;
using System.Threading.Tasks;

using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks
{
    /// <summary>
    /// Extension methods that run a job with the <see cref="ApplicationProtocol"/> of the device,
    /// which the device has only while it is open in service mode; otherwise they report the
    /// closed or disconnected state instead of running the job.
    /// </summary>
    public static class DeviceTaskApplHelpers
    {
        /// <summary>
        /// Runs <paramref name="task"/> with the application protocol; a device not in service mode
        /// completes without running it.
        /// </summary>
        public static Task ExecuteAppl
            (this IDeviceTaskHandler? handler, Func<ApplicationProtocol, CancellationToken, Task> task)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromException(new DeviceClosedException());
            }
            return handler.Execute((device, token) => device.ApplProto is { } proto ? task(proto, token) : Task.CompletedTask);
        }

        /// <summary>
        /// Runs <paramref name="task"/> with the application protocol and returns its result;
        /// Closed for a stopped handler, Disconnected for a device not in service mode.
        /// </summary>
        public static Task<Result<SerialIfError>> ExecuteAppl
            (this IDeviceTaskHandler? handler, Func<ApplicationProtocol, CancellationToken, Task<Result<SerialIfError>>> task)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(Result<SerialIfError>.FromError(SerialIfError.Closed));
            }
            return handler.Execute((device, token) => device.ApplProto is { } proto ? task(proto, token) : Task.FromResult(
                Result<SerialIfError>.FromError(SerialIfError.Disconnected)));
        }

        /// <inheritdoc cref="ExecuteAppl(IDeviceTaskHandler?, Func{ApplicationProtocol, CancellationToken, Task{Result{SerialIfError}}})"/>
        public static Task<Result<T, SerialIfError>> ExecuteAppl<T>
            (this IDeviceTaskHandler? handler, Func<ApplicationProtocol, CancellationToken, Task<Result<T, SerialIfError>>> task)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromResult(Result<T, SerialIfError>.FromError(SerialIfError.Closed));
            }
            return handler.Execute((device, token) => device.ApplProto is { } proto ? task(proto, token) : Task.FromResult(
                Result<T, SerialIfError>.FromError(SerialIfError.Disconnected)));
        }

        /// <summary>
        /// As the result form, but hands the result to <paramref name="complete"/> (on the device
        /// queue, after the job), also for a stopped handler (Closed).
        /// </summary>
        public static Task ExecuteAppl
            (this IDeviceTaskHandler? handler, Func<ApplicationProtocol, CancellationToken, Task<Result<SerialIfError>>> task, Action<Result<SerialIfError>> complete)
        {
            if (handler is null || !handler.IsRunning)
            {
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            return handler.Execute(async (device, token) =>
            {
                if (device.ApplProto is { } proto)
                {
                    complete(await task(proto, token));
                }
                else
                {
                    complete(SerialIfError.Disconnected);
                }
            });
        }

        /// <inheritdoc cref="ExecuteAppl(IDeviceTaskHandler?, Func{ApplicationProtocol, CancellationToken, Task{Result{SerialIfError}}}, Action{Result{SerialIfError}})"/>
        public static Task ExecuteAppl<T>
            (this IDeviceTaskHandler? handler, Func<ApplicationProtocol, CancellationToken, Task<Result<T, SerialIfError>>> task, Action<Result<T, SerialIfError>> complete)
        {
            if (handler is null || !handler.IsRunning)
            {
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            return handler.Execute(async (device, token) =>
            {
                if (device.ApplProto is { } proto)
                {
                    complete(await task(proto, token));
                }
                else
                {
                    complete(SerialIfError.Disconnected);
                }
            });
        }

        /// <summary>
        /// Runs <paramref name="task"/> as a job titled <paramref name="title"/>, handing it the
        /// action group of that job; a device not in service mode completes without running it.
        /// </summary>
        public static Task ExecuteAppl
            (this IDeviceTaskHandler? handler, IString title, Func<ApplicationProtocol, CancellationToken, IActionGroup, Task> task)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromException(new DeviceClosedException());
            }
            return handler.Execute(title, (device, token, group) => device.ApplProto is { } proto ? task(proto, token, group) : Task.CompletedTask);
        }

        /// <summary>
        /// Titled form with a result handed to <paramref name="complete"/>.
        /// </summary>
        public static Task ExecuteAppl<T>
            (this IDeviceTaskHandler? handler, IString title, Func<ApplicationProtocol, CancellationToken, IActionGroup, Task<Result<T, SerialIfError>>> task, Action<Result<T, SerialIfError>> complete)
        {
            if (handler is null || !handler.IsRunning)
            {
                complete(SerialIfError.Closed);
                return Task.CompletedTask;
            }
            return handler.Execute(title, async (device, token, group) =>
            {
                if (device.ApplProto is { } proto)
                {
                    complete(await task(proto, token, group));
                }
                else
                {
                    group.SetError(SerialIfError.Disconnected.GetErrorMessage());
                    complete(SerialIfError.Disconnected);
                }
            });
        }
    }
}
