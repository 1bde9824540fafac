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
        /// One entry per record: each entry holds record i taken from every log, so the count is
        /// the smallest record count of the logs (none without logs).
        /// </summary>
        internal static LTLEntrySector[] ToSectors(this LogFeature feat, SectorCollectionOptions options)
        {
            DRAVANOR.Device.StatisticLog[] LTLs = feat.LTLs;
            var result = new LTLEntrySector[LTLs.Length == 0 ? 0 : LTLs.Min(l => l.Records.Length)];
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
