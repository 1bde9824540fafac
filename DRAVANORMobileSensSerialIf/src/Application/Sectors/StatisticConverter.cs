/*
 * Turns LogFeature statistic data into sectors. Create appends one StatisticSector to the
 * collection. The internal helpers wrap the feature's raw byte areas, such as statistic data,
 * counters and several memory-info blocks, in their matching raw sector classes without parsing
 * them.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class StatisticConverter
    {
        /// <summary>
        /// Builds one statistic group whose tables come from the shared converter in
        /// DRAVANOR.Device.Sectors.
        /// </summary>
        public static void Create(SectorCollection coll ,IControlData data, SectorCollectionOptions options)
        {
            var logFeature = data.Get<LogFeature>();

            // The tables from the shared converter become the group's children.
            coll.Add(new StatisticSector(DRAVANOR.Device.Sectors.StatisticConverter.ToSectors(logFeature.Statistics)));

        }

        internal static StatisticRawSector ToRawStatSector(this LogFeature feat)
        {
            return new StatisticRawSector(feat.RawData);
        }

        internal static CounterRawSector ToRawCounterSector(this LogFeature feat)
        {
            // Uses CountersRaw, not RawData, which feeds ToRawStatSector.
            return new CounterRawSector(feat.CountersRaw);        
        }

        internal static CountMemInfoRawSector ToRawCountMemInfoSector(this LogFeature feat)
        {
            return new CountMemInfoRawSector(feat.CountMemInfoRaw);
        }

        /// <summary>
        /// Each helper passes the feature's byte array straight to the sector constructor.
        /// </summary>
        internal static AlarmStateMemInfoRawSector ToRawAlarmStateMemInfoSector(this LogFeature feat) { 
            return new AlarmStateMemInfoRawSector(feat.AlarmStateMemInfoRaw); 
        }

        internal static StatMemInfoRawSector ToRawStatMemInfoSector(this LogFeature feat)
        {
            return new StatMemInfoRawSector(feat.StatMemInfoRaw);
        }

    }
}
