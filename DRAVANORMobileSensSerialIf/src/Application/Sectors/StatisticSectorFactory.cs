/*
 * Reads statistic groups back and registers raw-bytes factories for statistic and counter data.
 * The group factory decodes each child through StatisticSectorGetSubSectorFactory, which accepts
 * only the ValueTableDescr type. StatisticSectorFacCreate then collects the children in order into
 * a StatisticSector.
 */
using DRAVANOR.Device.Sectors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class StatisticSectorFactory
    {
        public static readonly GroupSectorFactory<StatisticSector> StatisticFactory
                                = new GroupSectorFactory<StatisticSector>((byte)StatisticSectorTypes.Statistic
                                , StatisticSectorGetSubSectorFactory
                                , StatisticSectorFacCreate);

        private static ISectorFactory StatisticSectorGetSubSectorFactory(byte type)
            => type switch
            {
                (byte)DRAVANOR.Device.Sectors.Group.ValueTableSectorTypes.ValueTableDescr => DRAVANOR.Device.Sectors.Group.ValueTableSectorFactory.ValueTableDescrFactory,
                _ => throw new ArgumentException("Unexpected SectorType in Statistic"),
            };

        /// <summary>
        /// A second type check here throws ArgumentException for anything but ValueTableDescr
        /// children. No children yield an empty StatisticSector.
        /// </summary>
        private static StatisticSector StatisticSectorFacCreate(SectorHeader header, IEnumerable<Sector> sectors)
        {
            List<DRAVANOR.Device.Sectors.Group.ValueTableSector> vales = new List<DRAVANOR.Device.Sectors.Group.ValueTableSector>();
            foreach (var i in sectors)
            {
                // Matched children are cast to ValueTableSector.
                if (i.Type == (byte)DRAVANOR.Device.Sectors.Group.ValueTableSectorTypes.ValueTableDescr)
                {
                    vales.Add((DRAVANOR.Device.Sectors.Group.ValueTableSector)i);
                }
                else
                {
                    throw new ArgumentException("Unexpected sector type in SignalSector");
                }
            }
            return new StatisticSector(vales.ToArray());
        }

        /// <summary>
        /// The type code matches StatisticRawSector.Type.
        /// </summary>
        public static readonly DataSectorFactory<StatisticRawSector> StatisticRaw = new BinSectorFactor<StatisticRawSector>((byte)StatisticSectorTypes.StatisticRaw);

        /// <summary>
        /// Uses the same type code as CounterSectorFactory.CounterRawFactory, so either one yields
        /// a CounterRawSector.
        /// </summary>
        public static readonly DataSectorFactory<CounterRawSector> CounterRaw = new BinSectorFactor<CounterRawSector>((byte)CounterSectorType.CounterRaw);
    }
}
