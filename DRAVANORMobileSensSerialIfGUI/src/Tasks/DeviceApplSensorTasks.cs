/*
 * Extension methods on IDeviceTaskHandler that each wrap one sensor command of the application
 * protocol in a lambda and pass it to handler.ExecuteAppl. SensorReadData comes in two forms: one
 * hands the result to a callback, and the other returns the Result as the task's value. The
 * accelerometer control calls take no cancellation token, so the token that ExecuteAppl supplies
 * is ignored.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using DRAVANOR.Plot.GUI;
using DRAVANOR.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
public static class DeviceApplSensorTasks
{
    /// <summary>
    /// Callback form: the read result is handed to complete through ExecuteAppl, and the returned
    /// Task itself carries no value.
    /// </summary>
    public static Task SensorReadData(this IDeviceTaskHandler handler, Action<Result<Memory<byte>, SerialIfError>> complete)
    {
        return handler.ExecuteAppl((appl, token) => appl.SensorReadDataAsync(), complete);
    }

    /// <summary>
    /// Awaitable form of the same read: the caller gets the Result, holding either the data bytes
    /// or a SerialIfError, as the task's value.
    /// </summary>
    public static Task<Result<Memory<byte>, SerialIfError>> SensorReadData(this IDeviceTaskHandler handler)
    {
        return handler.ExecuteAppl((appl, token) => appl.SensorReadDataAsync());
    }

    public static Task<Result<MemoryStream, SerialIfError>> SensorStreamGetConfig(this IDeviceTaskHandler handler)
    {
        return handler.ExecuteAppl((appl, token) => appl.SensorStreamGetConfigAsync());
    }

    /// <summary>
    /// The enable flag is captured by the closure and sent unchanged.
    /// </summary>
    public static Task<Result<SerialIfError>> SensorAccCtrl_Enable(this IDeviceTaskHandler handler, bool enable)
    {
        return handler.ExecuteAppl((proto, token) => proto.SensorAccCtrl_Enable(enable));
    }

    /// <summary>
    /// The IRQ1 and IRQ2 counters are read by separate commands, so two reads are not one atomic
    /// snapshot.
    /// </summary>
    public static Task<Result<uint, SerialIfError>> SensorAccCtrl_GetCountIrq1(this IDeviceTaskHandler handler)
    {
        return handler.ExecuteAppl((proto, token) => proto.SensorAccCtrl_GetCountIrq1());
    }

    public static Task<Result<uint, SerialIfError>> SensorAccCtrl_GetCountIrq2(this IDeviceTaskHandler handler)
    {
        return handler.ExecuteAppl((proto, token) => proto.SensorAccCtrl_GetCountIrq2());
    }

    public static Task<Result<SerialIfError>> SensorAccCtrl_ResetCount(this IDeviceTaskHandler handler)
    {
        return handler.ExecuteAppl((proto, token) => proto.SensorAccCtrl_ResetCount());
    }

    public static Task<Result<SerialIfError>> SensorAccCtrl_Reset(this IDeviceTaskHandler handler)
    {
        return handler.ExecuteAppl((proto, token) => proto.SensorAccCtrl_Reset());
    }
}
