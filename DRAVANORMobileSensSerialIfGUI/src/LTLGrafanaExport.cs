using System;
using System.IO;
using System.Threading.Tasks;

using Microsoft.Win32;

using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.SerialIf;

using Error = DRAVANOR.SerialIf.SerialIfError;

namespace DRAVANOR.MobileSens.SerialIf.GUI;

/// <summary>
/// Grafana CSV export for the LTL.
/// </summary>
public static class LTLGrafanaExport
{
    /// <summary>
    /// The SaveFileDialog filter.
    /// </summary>
    private const string FileFilter = "CSV (*.csv)|*.csv|All Files(*.*)|*.*";

    /// <summary>
    /// Tuple of decorations used in the CSV.
    /// </summary>
    private static (string, string) GetDecorations(Maybe<DeviceDataUser> param)
    {
        // With no device data both decorations are empty, so each row still has four fields, the
        // second and fourth empty.
        if (param.IsNothing)
        {
            return ("", "");
        }

        DeviceDataUser d = param.Value;

        // The prefix joins device number and customer with no separator; a missing custom text
        // becomes an empty string.
        return (d.DeviceNumber + d.Customer, d.CustomText ?? "");
    }

    /// <summary>
    /// Export the statistic log <paramref name="log"/> to the textwriter <paramref name="wr"/>
    /// as grafana compatible CSV.
    /// </summary>
    /// <param name="wr">output</param>
    /// <param name="log">input log</param>
    /// <param name="deviceData">decorating device data</param>
    /// <returns>The result or an error.</returns>
    public static Result<IString> Export(TextWriter wr, StatisticLog log, Maybe<DeviceDataUser> deviceData)
    {
        // Invariant decimal point, so a comma-decimal culture cannot add an extra CSV column to
        // the value field.
        System.Globalization.NumberFormatInfo formatInfo = new()
        {
            NumberDecimalSeparator = "."
        };

        // Only a log named exactly "Temperature" is accepted; any other name returns an error
        // before anything is written.
        if (log.Name.Value != "Temperature")
        {
            return Result<IString>.FromError("Only Temperature Logs can be exported".ToFixedString());
        }

        LogHeader[] headers = ((Log)log).Headers;

        // The layout must be exactly a timestamp followed by an int column, because each entry
        // below is read as Values[0] and Values[1].
        if (!(headers.Length is 2 &&
              headers[0] is LogHeaderTimestamp &&
              headers[1] is LogHeaderInt logHeader))
        {
            return Result<IString>.FromError("Invalid temperature log".ToFixedString());
        }

        (string pre, string post) = GetDecorations(deviceData);

        foreach (LogRecord record in ((Log)log).Records)
        {
            foreach (LogEntry entry in record.Entries)
            {
                // Device timestamps count from the Y2K epoch and are converted to a DateTime here.
                DateTime timestamp = Y2KTimeTools.FromY2KTimestamp((uint)entry.Values[0].Value);

                // The raw value is narrowed to short before the int header formats it into its
                // displayed unit.
                short value = (short)entry.Values[1].Value;

                try
                {
                    // Row layout: sortable ISO time "s" (e.g. 2024-01-02T03:04:05), prefix, value,
                    // custom text.
                    wr.WriteLine(string.Format(
                                     "{0:s},{1},{2},{3}",
                                     timestamp,
                                     pre,
                                     logHeader.Format(null, value, formatInfo),
                                     post));
                }
                catch (Exception e)
                {
                    // The first write failure stops the export; rows already written stay in the
                    // output.
                    return Result<IString>.FromError(e.Message.ToFixedString());
                }
            }
        }

        return Result<IString>.Ok;
    }

    /// <summary>
    /// Export the statistic log <paramref name="log"/> by appending it to a CSV file.
    /// </summary>
    /// <param name="path">target file path</param>
    /// <param name="log">statistic log to export</param>
    /// <param name="deviceData">decoration data (may be nothing)</param>
    /// <returns>Result type instance indicating error or success.</returns>
    public static Result<IString> Export(string path, StatisticLog log, Maybe<DeviceDataUser> deviceData)
    {
        using StreamWriter wr = File.AppendText(path);
        // The file is opened for append, so exporting twice to the same path adds the rows again.
        return Export(wr, log, deviceData);
    }

    /// <summary>
    /// Export the statistic log <paramref name="log"/> to a CSV file.
    /// </summary>
    /// <param name="proto">device protocol</param>
    /// <param name="log">statistic log to export</param>
    public static async Task Export(ApplicationProtocol proto, StatisticLog log)
    {
        // A cancelled dialog returns null and ends the export without a message.
        string? path = FileRequests.SaveFile(null, FileFilter, "Select Target File".ToFixedString());
        if (path is null)
        {
            return;
        }

        // A failed device-data read still lets the export go ahead, only without decorations.
        Maybe<DeviceDataUser> deviceData = (await proto.DeviceDataUserGetAsync()).Match<Maybe<DeviceDataUser>>(
            v => Maybe.Value(v),
            _ => Maybe.Nothing);

        Result<IString> result = Export(path, log, deviceData);
        if (result.IsError)
        {
            // Both outcomes go to the message service, so the caller never has to inspect the
            // result.
            MessageService.Send(MessageType.Error, "Failed".ToFixedString(), result.Error);
        }
        else
        {
            MessageService.Send(MessageType.Information, "Data Exported".ToFixedString(),
                                "Data Exported".ToFixedString());
        }
    }

}
