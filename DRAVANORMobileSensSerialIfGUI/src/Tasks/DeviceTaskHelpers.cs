using System;
using System.Threading;
using System.Threading.Tasks;

using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks
{
    /// <summary>
    /// Titled jobs on the device queue.
    /// </summary>
    public static class DeviceTaskHelpers
    {
        /// <summary>
        /// Runs <paramref name="task"/> as a job titled <paramref name="title"/>, handing it the
        /// action group of that job; a missing or stopped handler gives a faulted task.
        /// </summary>
        public static Task Execute(IDeviceTaskHandler? handler, IString title, Func<MobileSens, CancellationToken, IActionGroup, Task> task)
        {
            if (handler is null || !handler.IsRunning)
            {
                return Task.FromException(new DeviceClosedException());
            }
            return handler.Execute(title, task);
        }
    }
}
