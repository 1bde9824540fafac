/*
 * Builds the device-info sector tree while reading. A DeviceInfo group holds a descriptor plus
 * value groups and the config, firmware, factory-data and user-data info groups. Each group
 * factory pairs two parts: a type-to-factory resolver that decodes each child, and a create method
 * that assembles the decoded children. DeviceInfo uses its own resolver, while the four info
 * groups share the value-group resolver and collector, so they differ only in the class, and thus
 * the Type code, they produce. An unknown child type stops reading with ArgumentException.
 */
using DRAVANOR.Device.Sectors;
using System;
using System.Collections.Generic;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class DeviceInfoSectorFactory
    {
        /// <summary>
        /// Resolves the factory for a child of a DeviceInfo group by its type byte. For example, a
        /// FirmwareInfo byte returns FirmwareInfoFactory, so that child's own children go through
        /// the value-group resolver. Any other byte throws ArgumentException.
        /// </summary>
        public static DRAVANOR.Device.Sectors.ISectorFactory DeviceInfoGroupGetSubSectorFactory(byte type)
        
            => type switch
            {
                (byte)DeviceInfoSectorTypes.ConfigInfo => ConfigInfoFactory,
                (byte)DeviceInfoSectorTypes.FirmwareInfo => FirmwareInfoFactory,
                (byte)DeviceInfoSectorTypes.FactoryDataInfo => FactoryDataInfoFactory,
                (byte)DeviceInfoSectorTypes.UserDataInfo => UserDataInfoFactory,
                (byte)DRAVANOR.Device.Sectors.Group.ValueGroupSectorTypes.ValueGroup => DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupFactory,
                (byte)DRAVANOR.Device.Sectors.Group.ValueGroupSectorTypes.ValueGroupDescr => DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupDescrFactory,
                _ => throw new ArgumentException("Invalid Sub Group"),
            };

        /// <summary>
        /// Top-level entry for DeviceInfo sectors. Children are resolved by
        /// DeviceInfoGroupGetSubSectorFactory and assembled by DeviceInfoCreateSector.
        /// </summary>
        public static readonly DRAVANOR.Device.Sectors.GroupSectorFactory<DeviceInfoSector> DeviceInfoFactory
         = new DRAVANOR.Device.Sectors.GroupSectorFactory<DeviceInfoSector>((byte)DeviceInfoSectorTypes.DeviceInfo
                , DeviceInfoGroupGetSubSectorFactory
                , DeviceInfoCreateSector);

        /// <summary>
        /// The four info factories below differ only in type code and create method.
        /// </summary>
        public static readonly DRAVANOR.Device.Sectors.GroupSectorFactory<ConfigInfoSector> ConfigInfoFactory
         = new DRAVANOR.Device.Sectors.GroupSectorFactory<ConfigInfoSector>((byte)DeviceInfoSectorTypes.ConfigInfo
                , DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupGetSubSectorFactory
                , ConfigInfoCreateSector);

        public static readonly DRAVANOR.Device.Sectors.GroupSectorFactory<FirmwareInfoSector> FirmwareInfoFactory
         = new DRAVANOR.Device.Sectors.GroupSectorFactory<FirmwareInfoSector>((byte)DeviceInfoSectorTypes.FirmwareInfo
                , DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupGetSubSectorFactory
                , FirmwareInfoCreateSector);

        public static readonly DRAVANOR.Device.Sectors.GroupSectorFactory<FactoryDataInfoSector> FactoryDataInfoFactory
         = new DRAVANOR.Device.Sectors.GroupSectorFactory<FactoryDataInfoSector>((byte)DeviceInfoSectorTypes.FactoryDataInfo
                , DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupGetSubSectorFactory
                , FactoryDataInfoCreateSector);

        public static readonly DRAVANOR.Device.Sectors.GroupSectorFactory<UserDataInfoSector> UserDataInfoFactory
         = new DRAVANOR.Device.Sectors.GroupSectorFactory<UserDataInfoSector>((byte)DeviceInfoSectorTypes.UserDataInfo
                , DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupGetSubSectorFactory
                , UserDataInfoCreateSector);

        /// <summary>
        /// Sorts the decoded children: plain value groups and the four info groups are kept in
        /// input order as subs, and the descriptor is held apart. If more than one descriptor
        /// arrives, the last one read is kept. A child of any other type throws ArgumentException.
        /// </summary>
        private static DeviceInfoSector DeviceInfoCreateSector(SectorHeader header, IEnumerable<Sector> sectors)
        {
            DRAVANOR.Device.Sectors.Group.ValueGroupDescrSector? descr = null;
            List<DRAVANOR.Device.Sectors.Group.ValueGroupSector> subs = new List<DRAVANOR.Device.Sectors.Group.ValueGroupSector>();
            foreach (var i in sectors)
            {
                // Dispatch is on the Type byte, not on the runtime class.
                switch (i.Type)
                {
                    case (byte)DRAVANOR.Device.Sectors.Group.ValueGroupSectorTypes.ValueGroup:
                        subs.Add((DRAVANOR.Device.Sectors.Group.ValueGroupSector)i);
                        break;
                    case (byte)DeviceInfoSectorTypes.ConfigInfo:
                        // Info groups derive from ValueGroupSector, so they share one list with
                        // plain value groups.
                        subs.Add((ConfigInfoSector)i);
                        break;
                    case (byte)DeviceInfoSectorTypes.FirmwareInfo:
                        subs.Add((FirmwareInfoSector)i);
                        break;
                    case (byte)DeviceInfoSectorTypes.FactoryDataInfo:
                        subs.Add((FactoryDataInfoSector)i);
                        break;
                    case (byte)DeviceInfoSectorTypes.UserDataInfo:
                        subs.Add((UserDataInfoSector)i);
                        break;
                    case (byte)DRAVANOR.Device.Sectors.Group.ValueGroupSectorTypes.ValueGroupDescr:
                        descr = (DRAVANOR.Device.Sectors.Group.ValueGroupDescrSector)i;
                        break;
                    default:
                        throw new ArgumentException("Invalid Sector");
                };
            }
            ;
            // A DeviceInfo group with no descriptor child is rejected, even if it has value
            // groups. An empty child list also ends here.
            if (descr == null)
            {
                throw new ArgumentException("Missing Descr Sector");
            }
            else
            {
                // Subs become an array in the order the children were read.
                return new DeviceInfoSector(descr, subs.ToArray());
            }
        }

        /// <summary>
        /// Delegates sorting to the shared value-group collector and wraps its descr and subs. The
        /// sibling methods below do the same for their own classes.
        /// </summary>
        private static ConfigInfoSector ConfigInfoCreateSector(SectorHeader header, IEnumerable<Sector> sectors)
        {
            var x = DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupCollectSubSectors(sectors);

            return new ConfigInfoSector(x.descr, x.subs);
        }

        private static FirmwareInfoSector FirmwareInfoCreateSector(SectorHeader header, IEnumerable<Sector> sectors)
        {
            var x = DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupCollectSubSectors(sectors);

            return new FirmwareInfoSector(x.descr, x.subs);
        }

        private static FactoryDataInfoSector FactoryDataInfoCreateSector(SectorHeader header, IEnumerable<Sector> sectors)
        {
            var x = DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupCollectSubSectors(sectors);

            return new FactoryDataInfoSector(x.descr, x.subs);
        }

        private static UserDataInfoSector UserDataInfoCreateSector(SectorHeader header, IEnumerable<Sector> sectors)
        {
            var x = DRAVANOR.Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupCollectSubSectors(sectors);

            return new UserDataInfoSector(x.descr, x.subs);
        }


    }
}
