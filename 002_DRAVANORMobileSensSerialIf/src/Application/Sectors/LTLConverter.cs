using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class LTLConverter
    {
        public static void Create(SectorCollection coll ,IControlData data, SectorCollectionOptions options)
        {
            var logFeature = data.Get<LogFeature>();
            coll.Add(new LTLSector(logFeature.ToSectors(options)));
        }

        /// <summary>
        /// One entry per record: the record count comes from the first log, and each entry holds
        /// record i taken from every log, so all logs need at least that many records and the array
        /// must not be empty.
        /// </summary>
        internal static LTLEntrySector[] ToSectors(this LogFeature feat, SectorCollectionOptions options)
        {
            DRAVANOR.Device.StatisticLog[] LTLs = feat.LTLs;
            var result = new LTLEntrySector[LTLs[0].RecordCount];
            for (uint i = 0; i < result.Length; i++)
            {
                result[i] = new LTLEntrySector(DRAVANOR.Device.Sectors.StatisticConverter.ToSectors(LTLs, i));
            }
            return result;
        }

        internal static LTLRawSector ToRawLTLSector(this LogFeature feat)
        {
            return new LTLRawSector(feat.LTLRaw);
        }

        internal static LTLMemInfoRawSector ToRawLTLMemInfoSector(this LogFeature feat)
        {
            return new LTLMemInfoRawSector(feat.LTLMemInfoRaw);

        }

    }

}
