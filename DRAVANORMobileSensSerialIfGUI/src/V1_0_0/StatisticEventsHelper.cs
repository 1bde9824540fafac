/*
 * Turns a single-record StatisticLog into a sorted plot event series and turns time counters into
 * pie-chart slices. ToEventData builds one point per log entry with a generator picked by the log
 * name, sorts the points, and then wraps them in a data source picked by the same name. Column 0
 * of every entry is the Y2K timestamp, and the remaining columns become the point's message text.
 * The "RecordSaved" and "DeviceState" cases must match in both name switches, because their data
 * sources cast every point to EventColorDataPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Media;
using OxyPlot.Series;

using DRAVANOR.Device;
using DRAVANOR.Plot.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

public static partial class StatisticEventsHelper
{

    private static string DefaultEventDataGen(StatisticLog statistic, LogEntry entry)
    {
        return DefaultEventDataGen(statistic.Headers, entry.Values);
    }

    private static string DefaultEventDataGen(IEnumerable<LogHeader> headers, IEnumerable<ILogValue> values)
    {
        // Column 0 (the timestamp) is skipped in both headers and values, so the two sequences
        // stay aligned column by column.
        return ToEventDataMessage(headers.Skip(1), values.Skip(1));
    }

    /// <summary>
    /// Writes one "Name:value" line per column, with no trailing newline. For example, headers [A,
    /// B] with values [1, 2] give "A:1\nB:2". Zip stops at the shorter sequence, so any extra
    /// headers or values are ignored.
    /// </summary>
    private static string ToEventDataMessage(IEnumerable<LogHeader> headers, IEnumerable<ILogValue> values)
    {
        bool firstOutput = true;
        var sb = new StringBuilder();
        foreach ((LogHeader header, ILogValue value) in headers.Zip(values))
        {
            if (!firstOutput)
            {
                sb.AppendLine();
            }
            firstOutput = false;
            sb.Append($"{header.Name}:{value.GetString(header)}");
        }
        return sb.ToString();
    }

    private static DateTime ToDateTime(LogEntry entry)
    {
        // Assumes column 0 holds the timestamp as a uint-compatible value and converts it with
        // Y2KTimeTools.
        return Y2KTimeTools.FromY2KTimestamp((uint)entry.Values[0].Value);
    }

    private static EventDataPoint RecordSavedDataPoint(LogEntry entry, Func<LogEntry, string> messageGen, int idx)
    {
        // The chosen column is converted to double and used both as the plotted value and as the
        // point's Value property.
        double value = Convert.ToDouble(entry.Values[idx].Value);
        // An EventColorDataPoint is built so that the RecordSaved data source can cast every point
        // to that type.
        return new EventColorDataPoint(ToDateTime(entry), value)
        {
            Message = messageGen(entry),
            Value = value,
        };
    }

    private static EventDataPoint DefaultDataPoint(LogEntry entry, Func<LogEntry, string> messageGen)
    {
        return new EventDataPoint(ToDateTime(entry))
        {
            Message = messageGen(entry),
        };
    }

    /// <summary>
    /// Picks the point builder by log name. Index 1 is the first column after the timestamp, and it
    /// holds the value that is plotted or coloured.
    /// </summary>
    private static Func<LogEntry, EventDataPoint> GetEventDataPointGenerator(StatisticLog statistic)
    {
        switch (statistic.Name.Value)
        {
            case "RecordSaved":
                return entry => RecordSavedDataPoint(entry, (b) => DefaultEventDataGen(statistic, b), 1);
            case "DeviceState":
                return entry => DeviceStateDataPoint(entry, (b) => DefaultEventDataGen(statistic, b), 1);
            default:
                return entry => DefaultDataPoint(entry, (b) => DefaultEventDataGen(statistic, b));
        }
    }

    private static EventDataPoint[] ToEventDataPoints(StatisticLog statistic)
    {
        // Any count other than one throws, including zero, so Records[0] below always exists.
        if (statistic.RecordCount != 1)
        {
            throw new IOException("Only Statistics with 1 record are supported");
        }
        LogRecord record = statistic.Records[0];

        // The array holds exactly one point per entry, in log order; sorting happens later in
        // ToEventData.
        EventDataPoint[] dataPoints = new EventDataPoint[record.Entries.Length];
        var generator = GetEventDataPointGenerator(statistic);
        var timestampType = (LogHeaderTimestamp)statistic.Headers[0];
        for (int i = 0; i < dataPoints.Length; i++)
        {
            dataPoints[i] = generator(record.Entries[i]);
        }

        return dataPoints;
    }

    private static EventDataSourceBase ToEventDataSource(StatisticLog statistic, EventDataPoint[] dps)
    {
        // Must pick the same cases as GetEventDataPointGenerator, or the Cast in the colour
        // sources throws InvalidCastException.
        switch (statistic.Name.Value)
        {
            case "RecordSaved":
                return ToRecordSavedEventDataSource(statistic, dps);
            case "DeviceState":
                return ToDeviceStateEventDataSource(statistic, dps);
            default:
                return new EventDataSource(statistic.Name.Value, dps);
        }
    }

    /// <summary>
    /// The raw value in column idx is turned into the state enum and then into a fixed index (0 to
    /// 22) used to pick a colour. An unknown code throws IOException.
    /// </summary>
    private static EventColorDataPoint DeviceStateDataPoint(LogEntry entry, Func<LogEntry, string> messageGen, int idx)
    {
        // The cast to the enum does not check the value. An undefined code passes here and is
        // rejected by ToColorValue.
        DeviceStateEvent.eDeviceStateEvent value = (DeviceStateEvent.eDeviceStateEvent) Convert.ToUInt32(entry.Values[idx].Value);
        // The plotted value is the colour index from ToColorValue, not the raw state code. For
        // example, Sleep is plotted as 4.
        return new EventColorDataPoint(ToDateTime(entry), ToColorValue(value))
        {
            Message = messageGen(entry),
        };
    }

    private static ColorRangeEventDataSource ToRecordSavedEventDataSource(StatisticLog statistic, EventDataPoint[] dps)
    {
        // The points are coloured by value range using the RecordColors palette.
        return new ColorRangeEventDataSource(statistic.Name.Value, dps.Cast<EventColorDataPoint>().ToArray(), RecordEventHelpers.RecordColors);
    }

    /// <summary>
    /// Maps each of the 23 known states to a fixed index from 0 to 22, in the same order as the
    /// cases in ToColor. Adding a new state means adding a case here, or its points throw.
    /// </summary>
    private static int ToColorValue(DeviceStateEvent.eDeviceStateEvent @event)
    {
        switch (@event)
        {
            case DeviceStateEvent.eDeviceStateEvent.PowerOnReset: return 0;
            case DeviceStateEvent.eDeviceStateEvent.WDTReset: return 1;
            case DeviceStateEvent.eDeviceStateEvent.ResetToAppl: return 2;
            case DeviceStateEvent.eDeviceStateEvent.WakeUpAcc: return 3;
            case DeviceStateEvent.eDeviceStateEvent.Sleep: return 4;
            case DeviceStateEvent.eDeviceStateEvent.ResetToService: return 5;
            case DeviceStateEvent.eDeviceStateEvent.TimeSet: return 6;
            case DeviceStateEvent.eDeviceStateEvent.ConfigChanged: return 7;
            case DeviceStateEvent.eDeviceStateEvent.FwUpdated: return 8;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_SUPC: return 9;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_SPI: return 10;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Flash: return 11;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Acc: return 12;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Ramp: return 13;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_I2C: return 14;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_RTC: return 15;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Power: return 16;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Record: return 17;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Statistic: return 18;
            case DeviceStateEvent.eDeviceStateEvent.BusReset_I2C: return 19;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Temperature: return 20;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_LTL: return 21;
            case DeviceStateEvent.eDeviceStateEvent.Unspecified: return 22;
            default:
                throw new IOException("Invalid DeviceStateEvent");
        }
    }

    /// <summary>
    /// Gives each device state a WPF colour. It has the same set of cases as ToColorValue and also
    /// throws for an unknown state.
    /// </summary>
    private static Color ToColor(DeviceStateEvent.eDeviceStateEvent @event) {
        switch (@event)
        {
            case DeviceStateEvent.eDeviceStateEvent.PowerOnReset: return Colors.IndianRed;
            case DeviceStateEvent.eDeviceStateEvent.WDTReset: return Colors.Red;
            case DeviceStateEvent.eDeviceStateEvent.ResetToAppl: return Colors.YellowGreen;
            case DeviceStateEvent.eDeviceStateEvent.WakeUpAcc: return Colors.Orange;
            case DeviceStateEvent.eDeviceStateEvent.Sleep: return Colors.Blue;
            case DeviceStateEvent.eDeviceStateEvent.ResetToService: return Colors.Green;
            case DeviceStateEvent.eDeviceStateEvent.TimeSet: return Colors.BurlyWood;
            case DeviceStateEvent.eDeviceStateEvent.ConfigChanged: return Colors.Aqua;
            case DeviceStateEvent.eDeviceStateEvent.FwUpdated: return Colors.Beige;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_SUPC: return Colors.Gray;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_SPI: return Colors.HotPink;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Flash: return Colors.Chocolate;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Acc: return Colors.Firebrick;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Ramp: return Colors.Olive;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_I2C: return Colors.Indigo;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_RTC: return Colors.Aquamarine;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Power: return Colors.DarkCyan;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Record: return Colors.Fuchsia;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Statistic: return Colors.LightSteelBlue;
            case DeviceStateEvent.eDeviceStateEvent.BusReset_I2C: return Colors.SlateBlue;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_Temperature: return Colors.Purple;
            case DeviceStateEvent.eDeviceStateEvent.InitFailed_LTL: return Colors.Teal;
            case DeviceStateEvent.eDeviceStateEvent.Unspecified: return Colors.Black;
            default:
                throw new IOException("Invalid DeviceStateEvent");
        }
    }

    private static EventDataSourceBase ToDeviceStateEventDataSource(StatisticLog statistic, EventDataPoint[] dps)
    {
        // Every point is cast to EventColorDataPoint, which holds because the DeviceState
        // generator only creates that type.
        return new ColorEventDataSource(statistic.Name.Value, dps.Cast<EventColorDataPoint>().ToArray(), GetDevStateEventColors());
    }

    /// <summary>
    /// Converts a StatisticLog into a EventDataSource
    /// </summary>
    /// <param name="statistic">The statsitic to convert</param>
    /// <returns>the converted EventDataSource</returns>
    /// <exception cref="IOException">if statistic has more than one record</exception>
    public static EventDataSourceBase ToEventData(StatisticLog statistic)
    {
        var dps = ToEventDataPoints(statistic);

        // Points are sorted before the source is built, so the source never sees entries in raw
        // log order.
        EventDataSourceHelpers.Sort(dps);

        return ToEventDataSource(statistic, dps);
    }
    /// <summary>
    /// Creates Pie statiistic charts.
    /// </summary>
    public static PieSlice[] SlicePie(this CountersViewModel vm)
    {
        return SlicePie(vm.Model);
    }

    /// <summary>
    /// Create the the slices for a pie chart represenations <paramref name="counters"/>.
    /// </summary>
    public static PieSlice[] SlicePie(this StatisticCounters counters)
    {
        // With a deploy time of zero there is nothing to divide, so no slices are returned.
        if (counters.DeployTime == 0)
        {
            return Array.Empty<PieSlice>();
        }

        // Deploy Time is the sum of Battery, Service, Sleep and undefined time
        uint counterSum = counters.BatteryTime + counters.SleepTime + counters.ServiceTime;
        // The undefined time is what remains of the deploy time after the three counters. For
        // example, DeployTime 100, Battery 40, Sleep 30 and Service 10 give an Undef slice of 20.
        uint noneDetect = counters.DeployTime - counterSum;
        List<PieSlice> slices = new();

        // Counters that are zero get no slice. Slices appear in the order Battery, Service, Undef,
        // Sleep, and each label shows the seconds as a TimeSpan; for example, 3600 gives
        // "Battery(01:00:00)".
        if (counters.BatteryTime != 0)
        {
            slices.Add(new PieSlice($"Battery({TimeSpan.FromSeconds(counters.BatteryTime)})", counters.BatteryTime));
        }
        if (counters.ServiceTime != 0)
        {
            slices.Add(new PieSlice($"Service({TimeSpan.FromSeconds(counters.ServiceTime)})", counters.ServiceTime));
        }
        if (noneDetect != 0)
        {
            slices.Add(new PieSlice($"Undef({TimeSpan.FromSeconds(noneDetect)})", noneDetect));
        }
        if (counters.SleepTime != 0)
        {
            slices.Add(new PieSlice($"Sleep({TimeSpan.FromSeconds(counters.SleepTime)})", counters.SleepTime));
        }

        return slices.ToArray();
    }
}
