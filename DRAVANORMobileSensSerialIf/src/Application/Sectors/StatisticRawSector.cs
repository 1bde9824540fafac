/*
 * Holds raw statistic bytes unparsed, tagged with the StatisticRaw type and version 1 that
 * StatisticSectorFactory.StatisticRaw matches.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// raw statistic sector.
    /// </summary>
    public class StatisticRawSector
        : DRAVANOR.Device.Sectors.BinSector

    {

        public StatisticRawSector(byte[] data): base(data)        {
        }

        public override byte Type => (byte)StatisticSectorTypes.StatisticRaw;
        public override ushort Version => 1;

    }
}
