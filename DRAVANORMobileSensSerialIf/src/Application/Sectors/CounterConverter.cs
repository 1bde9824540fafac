/*
 * Turns the log feature's counters into counter sectors and appends them to a sector collection.
 * Create fetches the LogFeature from the control data, and ToCounterSectors builds two sectors.
 * "Time" holds four counters in seconds, and "Recording" holds the record count. Both are declared
 * as 4-byte UInt32.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using System;
using System.Collections.Generic;
using System.Resources;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class CounterConverter
    {
        public static void Create(SectorCollection coll, IControlData data, SectorCollectionOptions options)
        {
            var logFeature = data.Get<LogFeature>();
            // AddRange keeps the order Time, then Recording.
            coll.AddRange(logFeature.ToCounterSectors());
        }

        private static CounterSector[] ToCounterSectors(this LogFeature feat)
        {
            return
            [
                new CounterSector("Time", BaseType.UInt32, BaseUnits.Seconds, 4
                    ,[
                        ("Deploy Time", feat.Counters.DeployTime),
                        ("Battery Time" , feat.Counters.BatteryTime),
                        ("Sleep Time" , feat.Counters.SleepTime),
                        ("Service Time" , feat.Counters.ServiceTime),
                    ]),
                new CounterSector("Recording", BaseType.UInt32, BaseUnits.None, 4
                    ,[("Record Count", feat.Counters.RecCount)]),
            ];
        }
    }

}
