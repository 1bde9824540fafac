/*
 * Describes how a type 0x30 group sector is read back into a DeviceDataSector. DeviceDataFactory
 * pairs a lookup, which picks a child factory for each sub-sector type code, with a builder that
 * assembles the decoded children into one sector. The raw binary factories declared at the end
 * cover the configuration, firmware, factory, user and memory-info codes. The version, record,
 * statistic, counter and LTL factories come from other classes.
 */
using System;
using System.Collections.Generic;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using Device.Sectors;

    public static class DeviceDataSectorFactory
    {
        /// <summary>
        /// C# initializes these static fields in textual order, so the raw factories declared
        /// further down are not yet assigned when this initializer runs.
        /// </summary>
        public static readonly GroupSectorFactory<DeviceDataSector> DeviceDataFactory = new(0x30, DeviceDataSectorGetSubSectorFactory, DeviceDataSectorFacCreate);

        /// <summary>
        /// An unknown code throws ArgumentException, so a 0x30 group whose children include any
        /// type not listed here cannot be read.
        /// </summary>
        private static ISectorFactory DeviceDataSectorGetSubSectorFactory(byte type)
        {
            switch (type)
            {
                case 0xB0: return DeviceVersionSectorFactory.DeviceVersionFactory;
                case 0x92: return RecordSectorFactory.RecordRaw;
                case 0xA0: return StatisticSectorFactory.StatisticRaw;
                case 0xA2: return StatisticSectorFactory.CounterRaw;
                case 0xA4: return LTLSectorFactory.LTLRaw;
                case 0xB1: return ConfigRaw;
                case 0xB2: return FirmwareInfoRaw;
                case 0xB3: return DeviceDataFactoryRaw;
                case 0xB4: return DeviceDataUserRaw;
                case 0xB5: return CountMemInfoRaw;
                case 0xB7: return AlarmStateMemInfoRaw;
                case 0xB6: return StatMemInfoRaw;
                case 0xA5: return LTLMemInfoRaw;
                default:
                    throw new ArgumentException("Unexpected SectorType in Device Info");
            }
        }

        /// <summary>
        /// Each child goes into the slot for its type code. A repeated code keeps the last child,
        /// and this switch ignores any code it does not list.
        /// </summary>
        private static DeviceDataSector DeviceDataSectorFacCreate(SectorHeader header, IEnumerable<Sector> sectors)
        {
            DeviceVersionSector? devVersion = null;
            RecordRawSector? record = null;
            StatisticRawSector? statistic = null;
            CounterRawSector? counter = null;
            LTLRawSector? ltl = null;
            ConfigRawSector? config = null;
            FirmwareInfoRawSector? firmwareInfo = null;
            DeviceDataFactoryRawSector? factory = null;
            DeviceDataUserRawSector? user = null;
            CountMemInfoRawSector? countMemInfo = null;
            AlarmStateMemInfoRawSector? alarmStateMemInfo = null;
            StatMemInfoRawSector? statMemInfo = null;
            LTLMemInfoRawSector? LTLMemInfo = null;

            foreach (Sector subSector in sectors)
            {
                switch (subSector.Type)
                {
                    // Each cast relies on the child factory for that code having produced the
                    // matching class, as the lookup above pairs them.
                    case 0xB0: devVersion = (DeviceVersionSector)subSector; break;
                    case 0x92: record = (RecordRawSector)subSector; break;
                    case 0xA0: statistic = (StatisticRawSector)subSector; break;
                    case 0xA2: counter = (CounterRawSector)subSector; break;
                    case 0xA4: ltl = (LTLRawSector)subSector; break;
                    case 0xB1: config = (ConfigRawSector)subSector; break;
                    case 0xB2: firmwareInfo = (FirmwareInfoRawSector)subSector; break;
                    case 0xB3: factory = (DeviceDataFactoryRawSector)subSector; break;
                    case 0xB4: user = (DeviceDataUserRawSector)subSector; break;
                    case 0xB5: countMemInfo = (CountMemInfoRawSector)subSector; break;
                    case 0xB7: alarmStateMemInfo = (AlarmStateMemInfoRawSector)subSector; break;
                    case 0xB6: statMemInfo = (StatMemInfoRawSector)subSector; break;
                    case 0xA5: LTLMemInfo = (LTLMemInfoRawSector)subSector; break;
                }
            }

            // Only the version sector is required; when it is missing a plain Exception is thrown,
            // not an ArgumentException.
            if (devVersion == null)
            { throw new Exception("Missing Version Sector"); }

            return new DeviceDataSector(devVersion, record, statistic, counter, ltl, config, 
                firmwareInfo, factory, user, 
                countMemInfo, alarmStateMemInfo, statMemInfo, LTLMemInfo);
        }

        /// <summary>
        /// Each raw factory uses the same code that its sector class reports as Type, for example
        /// 0xB1 here and in ConfigRawSector.
        /// </summary>
        public static readonly DataSectorFactory<ConfigRawSector> ConfigRaw = new BinSectorFactor<ConfigRawSector>(0xB1);
        public static readonly DataSectorFactory<FirmwareInfoRawSector> FirmwareInfoRaw = new BinSectorFactor<FirmwareInfoRawSector>(0xB2);
        public static readonly DataSectorFactory<DeviceDataFactoryRawSector> DeviceDataFactoryRaw = new BinSectorFactor<DeviceDataFactoryRawSector>(0xB3);
        public static readonly DataSectorFactory<DeviceDataUserRawSector> DeviceDataUserRaw = new BinSectorFactor<DeviceDataUserRawSector>(0xB4);
        public static readonly DataSectorFactory<LTLMemInfoRawSector> LTLMemInfoRaw = new BinSectorFactor<LTLMemInfoRawSector>(0xA5);
        public static readonly DataSectorFactory<CountMemInfoRawSector> CountMemInfoRaw = new BinSectorFactor<CountMemInfoRawSector>(0xB5);
        public static readonly DataSectorFactory<AlarmStateMemInfoRawSector> AlarmStateMemInfoRaw = new BinSectorFactor<AlarmStateMemInfoRawSector>(0xB7);
        public static readonly DataSectorFactory<StatMemInfoRawSector> StatMemInfoRaw = new BinSectorFactor<StatMemInfoRawSector>(0xB6);
    }

}
