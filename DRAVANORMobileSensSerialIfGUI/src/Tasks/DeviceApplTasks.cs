/*
 * Callback-style wrappers that run device application commands through handler.ExecuteAppl: they
 * read the record version header, download record data with progress reporting, set the LEDs and
 * read the device clock. Only GetRecord uses the titled overload, which supplies an action object
 * for progress.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using DRAVANOR.Plot.GUI;
using DRAVANOR.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
public static class DeviceApplTasks
{
    public static Task GetRecordVersion(this IDeviceTaskHandler handler, Action<Result<Header, SerialIfError>> complete)
    {
        return handler.ExecuteAppl(async (proto, token) =>
        {
            // The version is read first, and then a 500 ms pause follows before the result is
            // returned. The pause honours the token, so a cancellation during it ends the task and
            // the result already read is dropped.
            var res = await proto.GetRecordVersionAsync();
            await Task.Delay(500, token);
            return res;
        }, complete);
    }

    public static Task GetRecord(this IDeviceTaskHandler handler, Action<Result<MemoryStream, SerialIfError>> complete)
    {
        return handler.ExecuteAppl(FixedStringHelpers.ToFixedString("Get Record"),
            (proto, token, action) =>
            {
                // A counted sub-action named "Data" is created under the "Get Record" action. It
                // is formatted as bytes before the transfer starts, so every progress update from
                // GetRecordsDataAsync is shown in that format.
                var progress = action.AddCountAction(FixedStringHelpers.ToFixedString("Data"));
                ActionHelpers.SetByteHuman(progress);
                return proto.GetRecordsDataAsync(progress);
            }, complete);

    }

    public static Task DeviceSetLED(this IDeviceTaskHandler handler, bool enable, bool led0, bool led1, Action<Result<SerialIfError>> complete)
    {
        // The three LED flags are passed through unchanged, in the order enable, led0, led1.
        return handler.ExecuteAppl((proto, token) => proto.DeviceLEDSetAsync(
            enable, led0, led1), complete);
    }

    public static Task GetDeviceDateTime(this IDeviceTaskHandler handler, Action<Result<Y2KTimestamp, SerialIfError>> complete)
    {
        return handler.ExecuteAppl((proto, token) => proto.DeviceDateTimeGetAsync(), complete);
    }
}
