/*
 * Group of value tables holding the statistics, tagged with the Statistic type code and version 1.
 * StatisticSectorFactory rebuilds it from those tables.
 */
using DRAVANOR.Device.Sectors;
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class StatisticSector
        : DRAVANOR.Device.Sectors.GroupSector<Device.Sectors.Group.ValueTableSector>
    {
        public StatisticSector(Device.Sectors.Group.ValueTableSector[] sectors) : base(sectors) { }

        public override byte Type => (byte)StatisticSectorTypes.Statistic;
        public override ushort Version => 1;
    }
}
