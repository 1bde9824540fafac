using System;
using System.Linq;

using DRAVANOR.Plot.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

public static partial class StatisticEventsHelper
{
    /// <summary>
    /// One colour per device state, at the index ToColorValue gives that state, named after the
    /// state.
    /// </summary>
    public static EventColor[] GetDevStateEventColors()
    {
        return Enum.GetValues<DeviceStateEvent.eDeviceStateEvent>()
            .OrderBy(ToColorValue)
            .Select(ev => new EventColor(ev.ToString(), ToColor(ev)))
            .ToArray();
    }
}
