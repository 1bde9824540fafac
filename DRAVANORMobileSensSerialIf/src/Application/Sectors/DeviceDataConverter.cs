/*
 * Moves device data between IControlData features and the type 0x30 DeviceDataSector in three
 * shapes: a full set of sub-sectors, a configuration-only set and a setup set. The
 * To…DeviceDataSector methods read features from the control data and wrap their raw bytes in
 * sub-sectors. The parse methods take the first 0x30 sector from a collection and write data back
 * into the control data. ParsePriControl reports a missing block by returning its message as the
 * result, while the configuration parse throws ArgumentException.
 */
using System;
using System.IO;
using System.Linq;
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// Converter class for device data.
    /// </summary>
    public static class DeviceDataConverter
    {
        /// <summary>
        /// Converts sector into device data of <see cref="IControlData"/>.
        /// </summary>
        /// <param name="sectors">Sectors to be converted into device data</param>
        /// <param name="data">Device instance that holds device data</param>
        public static Result<IString> ParsePriControl(SectorCollection sectors, IControlData data)
        {
            // First throws when the collection has no type 0x30 sector, and the cast fails if that
            // sector is not a DeviceDataSector.
            DeviceDataSector priSector =
                (DeviceDataSector)sectors.First(s => s.Type == 0x30);

            // Factory and user data are optional: each is decoded only when its block is present
            // and otherwise stays null.
            DeviceDataFactory? factoryData = null;
            if (priSector.FactoryData != null)
            { factoryData = priSector.FactoryData.Data.ToDeviceDataFactory(); }

            DeviceDataUser? userData = null;
            if (priSector.UserData != null)
            { userData = priSector.UserData.Data.ToDeviceDataUser(); }

            // The required blocks are checked one by one, and the first missing one ends the
            // method with its message, so neither the later checks nor CreatePriInfo run.
            if (priSector.Record == null)
            { return "Pri FileDataSector Missing RecordData".ToFixedResult(); }

            if (priSector.Statistic == null)
            { return "Pri FileDataSector Missing StatisticData".ToFixedResult(); }

            if (priSector.Counters == null)
            { return "Pri FileDataSector Missing Counter Data".ToFixedResult(); }

            if (priSector.Configuration == null)
            { return "Pri FileDataSector Missing Config Data".ToFixedResult(); }

            if (priSector.FirmwareInfo == null)
            { return "Pri FileDataSector Missing Firmware Info".ToFixedResult(); }

            if (priSector.CountMemInfo == null)
            { return "Pri FileDataSector Missing Count MemInfo Data".ToFixedResult(); }

            if (priSector.AlarmStateMemInfo == null)
            { return "Pri FileDataSector Missing Alarm-State MemInfo Data".ToFixedResult(); }

            if (priSector.StatMemInfo == null)
            { return "Pri FileDataSector Missing Stat MemInfo Data".ToFixedResult(); }

            // Runs only after all required sub-sectors are confirmed.
            PriInfo priInfo = PriSectorConverterHelper.CreatePriInfo(sectors);

            // The LTL block and the LTL memory-info block are optional; when either is absent, an
            // empty array is passed in its place instead of null.
            DeviceExportData priData = new DeviceExportData(
                DeviceVersionConverter.ToExportVersion(priSector.DeviceVersion),
                priSector.Record.Data, priSector.Statistic.Data, priSector.Counters.Data, priSector.LTL?.Data ?? [],
                priSector.Configuration.Data, priSector.FirmwareInfo.Data,
                factoryData, userData,
                priSector.CountMemInfo.Data, priSector.AlarmStateMemInfo.Data, priSector.StatMemInfo.Data, priSector.LTLMemInfo?.Data ?? []);

            return DeviceExportHelpers.FillPriControl(priInfo, priData, data);
        }

        /// <summary>
        /// Builds the full data sector from five features. The factory and user sub-sectors stay
        /// null when the device info feature has no such data; every other block is wrapped from
        /// the record, log, config and device info features.
        /// </summary>
        public static DeviceDataSector ToPriDeviceDataSector(this IControlData data, SectorCollectionOptions options)
        {
            DeviceVersionFeature devVersionFeat = data.Get<DeviceVersionFeature>();
            RecordFeature recordFeat = data.Get<RecordFeature>();
            LogFeature logFeat = data.Get<LogFeature>();
            ConfigFeature configFeat = data.Get<ConfigFeature>();
            DeviceInfoFeature devInfoFeat = data.Get<DeviceInfoFeature>();

            return new DeviceDataSector(devVersionFeat.ToDeviceVersionSector(),
                recordFeat.ToRawRecordSector(), logFeat.ToRawStatSector(), logFeat.ToRawCounterSector(),
                logFeat.ToRawLTLSector(), new ConfigRawSector(configFeat.ConfigurationRaw),
                new(devInfoFeat.FirmwareInfoRaw),
                devInfoFeat.FactoryData != null ? new(devInfoFeat.FactoryData.ToRaw()) : null,
                devInfoFeat.UserData != null ? new(devInfoFeat.UserData.ToRaw()) : null,
                logFeat.ToRawCountMemInfoSector(),
                logFeat.ToRawAlarmStateMemInfoSector(),
                logFeat.ToRawStatMemInfoSector(),
                logFeat.ToRawLTLMemInfoSector());
        }

        /// <summary>
        /// Configuration-only shape: only the version and configuration sub-sectors are set, so
        /// SubSectors yields just those two.
        /// </summary>
        public static DeviceDataSector ToConfigDeviceDataSector(this IControlData data, SectorCollectionOptions options)
        {
            DeviceVersionFeature devVersionFeat = data.Get<DeviceVersionFeature>();
            ConfigFeature configFeat = data.Get<ConfigFeature>();

            return new DeviceDataSector(devVersionFeat.ToDeviceVersionSector(),
                null, null, null, null, new ConfigRawSector(configFeat.ConfigurationRaw),
                null, null, null, null, null, null, null);
        }

        public static void ParseConfigControl(SectorCollection sectors, IControlData data)
        {
            DeviceDataSector dataSector = (DeviceDataSector)sectors.First(s => s.Type == 0x30);
            dataSector.ParseConfigControl(data);
        }

        /// <summary>
        /// Throws when the configuration block is missing. Otherwise it replaces the configuration
        /// feature first and then the device version feature.
        /// </summary>
        private static void ParseConfigControl(this DeviceDataSector dataSector, IControlData data)
        {
            if (dataSector.Configuration == null)
            { throw new ArgumentException("Config Data Sector missing Config Data"); }

            ConfigFeature configFeat = dataSector.Configuration.GetConfigurationFeature();

            data.Replace(configFeat);
            data.Replace(dataSector.DeviceVersion.ToFeature());
        }

        /// <summary>
        /// Setup shape: the configuration sub-sector is added only when the setup reports
        /// HasConfiguration, and only in that case is the ConfigFeature read.
        /// </summary>
        public static DeviceDataSector ToSetupDeviceDataSector(this IControlData data, SectorCollectionOptions options)
        {
            DeviceVersionFeature devVersionFeat = data.Get<DeviceVersionFeature>();
            SetupFeature setupFeature = data.Get<SetupFeature>();

            return new DeviceDataSector(devVersionFeat.ToDeviceVersionSector(),
                null, null, null, null,
                setupFeature.Setup.HasConfiguration ? new ConfigRawSector(data.Get<ConfigFeature>().ConfigurationRaw) : null,
                null, null, null, null, null, null, null);
        }


        /// <summary>
        /// The device version feature is always replaced. The configuration feature is replaced
        /// only when the sector carries a configuration block, so otherwise this method leaves the
        /// existing one as it is.
        /// </summary>
        public static void ParseSetupControl(this DeviceDataSector dataSector, IControlData data)
        {
            data.Replace(dataSector.DeviceVersion.ToFeature());

            if (dataSector.Configuration != null)
            {
                ConfigFeature configFeat = dataSector.Configuration.GetConfigurationFeature();
                data.Replace(configFeat);
            }
        }

        /// <summary>
        /// The feature keeps the parsed configuration; its block is made from that configuration.
        /// </summary>
        private static ConfigFeature GetConfigurationFeature(this ConfigRawSector configSector)
        {
            // Decodes the configuration from a stream over the raw bytes and hands the same byte
            // array to the feature together with the parsed result.
            using(MemoryStream ms = new(configSector.Data))
            using(BinaryReader reader = new(ms))
            { return new(reader.ReadConfig(), configSector.Data); }
        }
    }
}
