/*
 * Reads the two-level long-term log group back into sectors and registers a raw-bytes factory.
 * Each group factory pairs a resolver, which picks the factory for a child type byte, with a
 * create method that checks and collects the decoded children. Both levels accept only one child
 * type. Any other type throws ArgumentException, either in the resolver while reading or in the
 * create method.
 */
using DRAVANOR.Device.Sectors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// log sector handling.
    /// </summary>
    public static class LTLSectorFactory
    {
        public static readonly GroupSectorFactory<LTLSector> LTLFactory
                                = new GroupSectorFactory<LTLSector>((byte)SelronexLogAnlSectorTypes.LTL
                                , LTLSectorGetSubSectorFactory
                                , LTLSectorFacCreate);

        private static ISectorFactory LTLSectorGetSubSectorFactory(byte type)
            => type switch
            {
                (byte)SelronexLogAnlSectorTypes.LTLEnty => LTLEntryFactory,
                _ => throw new ArgumentException("Unexpected SectorType in LTL-Sector"),
            };

        /// <summary>
        /// Keeps entries in input order, so entry i stays at position i. No children give an empty
        /// LTLSector.
        /// </summary>
        private static LTLSector LTLSectorFacCreate(SectorHeader header, IEnumerable<Sector> sectors)
        {
            List<LTLEntrySector> entries = new List<LTLEntrySector>();
            foreach (var i in sectors)
            {
                if (i.Type == (byte)SelronexLogAnlSectorTypes.LTLEnty)
                {
                    entries.Add((LTLEntrySector)i);
                }
                else
                {
                    throw new ArgumentException("Unexpected sector type in LTL-Sector");
                }
            }
            return new LTLSector(entries.ToArray());
        }

        /// <summary>
        /// Factory for one LTL entry; LTLSectorGetSubSectorFactory hands it out for each entry
        /// child.
        /// </summary>
        public static readonly GroupSectorFactory<LTLEntrySector> LTLEntryFactory
                                = new GroupSectorFactory<LTLEntrySector>((byte)SelronexLogAnlSectorTypes.LTLEnty
                                , LTLEntrySectorGetSubSectorFactory
                                , LTLEntrySectorFacCreate);

        /// <summary>
        /// Children of an entry are decoded by the ValueTableDescr factory from the value-table
        /// library.
        /// </summary>
        private static ISectorFactory LTLEntrySectorGetSubSectorFactory(byte type)
            => type switch
            {
                (byte)DRAVANOR.Device.Sectors.Group.ValueTableSectorTypes.ValueTableDescr => DRAVANOR.Device.Sectors.Group.ValueTableSectorFactory.ValueTableDescrFactory,
                _ => throw new ArgumentException("Unexpected SectorType in LTL-Sector"),
            };

        /// <summary>
        /// Accepts only children whose Type equals ValueTableDescr and casts each to
        /// ValueTableSector. Table order is preserved.
        /// </summary>
        private static LTLEntrySector LTLEntrySectorFacCreate(SectorHeader header, IEnumerable<Sector> sectors)
        {
            List<Device.Sectors.Group.ValueTableSector> vales = new List<Device.Sectors.Group.ValueTableSector>();
            foreach (var i in sectors)
            {
                if (i.Type == (byte)DRAVANOR.Device.Sectors.Group.ValueTableSectorTypes.ValueTableDescr)
                {
                    vales.Add((Device.Sectors.Group.ValueTableSector)i);
                }
                else
                {
                    throw new ArgumentException("Unexpected sector type in LTL-Entry-Sector");
                }
            }
            return new LTLEntrySector(vales.ToArray());
        }

        /// <summary>
        /// The type code matches LTLRawSector.Type, so raw bytes read back as that class.
        /// </summary>
        public static readonly DataSectorFactory<LTLRawSector> LTLRaw = new BinSectorFactor<LTLRawSector>((byte)CounterSectorType.LTL);
    }
}
