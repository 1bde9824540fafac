/*
 * Groups the device's data blocks under type code 0x30, version 1: one device version sector and
 * twelve optional raw sectors. The constructor sets each of them once into a read-only property.
 * SubSectors yields the non-null ones in a fixed order and skips any block that is absent, which
 * lets the same class serve the full, configuration-only and setup layouts.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using System.Collections.Generic;
    using Device.Sectors;

    public class DeviceDataSector : GroupSector
    {
        /// <summary>
        /// Arguments are stored as given, with no validation; callers pass null for every block a
        /// file layout does not carry, as the configuration and setup builders do.
        /// </summary>
        public DeviceDataSector(DeviceVersionSector deviceVersion, RecordRawSector? record, StatisticRawSector? statistic, CounterRawSector? counters, LTLRawSector? ltl,
          ConfigRawSector? configuration, FirmwareInfoRawSector? firmwareInfo,
          DeviceDataFactoryRawSector? factoryData, DeviceDataUserRawSector? userData,
          CountMemInfoRawSector? countMemInfo, AlarmStateMemInfoRawSector? alarmStateMemInfo, StatMemInfoRawSector? statMemInfo, LTLMemInfoRawSector? ltlMemInfoRaw)
        {
            DeviceVersion = deviceVersion;
            Record = record;
            Statistic = statistic;
            Counters = counters;
            LTL = ltl;
            Configuration = configuration;

            FirmwareInfo = firmwareInfo;
            FactoryData = factoryData;
            UserData = userData;

            CountMemInfo = countMemInfo;
            AlarmStateMemInfo = alarmStateMemInfo;
            StatMemInfo = statMemInfo;
            LTLMemInfo = ltlMemInfoRaw;
        }

        public DeviceVersionSector DeviceVersion { get; }
        public RecordRawSector? Record { get; }
        public StatisticRawSector? Statistic { get; }
        public CounterRawSector? Counters { get; }
        public LTLRawSector? LTL { get; }
        public ConfigRawSector? Configuration { get; }

        public FirmwareInfoRawSector? FirmwareInfo { get; }
        public DeviceDataFactoryRawSector? FactoryData { get; }
        public DeviceDataUserRawSector? UserData { get; }

        public CountMemInfoRawSector? CountMemInfo { get; }
        public AlarmStateMemInfoRawSector? AlarmStateMemInfo { get; }
        public StatMemInfoRawSector? StatMemInfo { get; }
        public LTLMemInfoRawSector? LTLMemInfo { get; }

        public override byte Type => 0x30;
        public override ushort Version => 1;

        /// <inheritdoc/>
        public override IEnumerable<Sector> SubSectors
        {
            // As an iterator, this getter reads the properties again each time the sequence is
            // enumerated.
            get
            {
                // The version parameter is non-nullable, yet it is still checked here, so a null
                // passed in spite of the annotation is skipped rather than yielded.
                if (DeviceVersion != null)
                { yield return DeviceVersion; }

                if (Record != null)
                { yield return Record; }

                if (Statistic != null)
                { yield return Statistic; }

                if (Counters != null)
                { yield return Counters; }

                if (LTL != null)
                { yield return LTL; }

                if (Configuration != null)
                { yield return Configuration; }

                if (FirmwareInfo != null)
                { yield return FirmwareInfo; }

                if (FactoryData != null)
                { yield return FactoryData; }

                if (UserData != null)
                { yield return UserData; }

                if (CountMemInfo != null)
                { yield return CountMemInfo; }

                if (AlarmStateMemInfo != null)
                { yield return AlarmStateMemInfo; }

                if (StatMemInfo != null)
                { yield return StatMemInfo; }

                if (LTLMemInfo != null)
                { yield return LTLMemInfo; }
            }
        }

    }
}
