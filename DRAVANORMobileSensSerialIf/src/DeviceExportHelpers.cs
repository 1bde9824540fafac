/*
 * Moves device data between a connected device and setup, PRI and config sector files, in both
 * directions. For export, ReadDeviceExportData or ReadDeviceConfigDataAsync queries the device
 * step by step and collects version numbers and raw byte blocks, reporting each step to an
 * optional progress group. FillPriControl or FillConfigControl parses those bytes into features
 * inside a ControlData container, and SectorFileControlFactory wraps the container into a sector
 * file that ControlDataWriter writes to the path. For import, ControlDataReader reads a file, the
 * stored DeviceVersionFeature can be compared with an expected one, and the ConfigFeature is
 * pulled out. The file-level create and parse methods call MSSectorFileFactory.Setup() first,
 * either directly or through ParseConfigFile or ParsePriFile. Most failures come back as Result
 * values, but FillConfigControl throws IOException.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;

namespace DRAVANOR.MobileSens.SerialIf
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using DRAVANOR.MobileSens.SerialIf.Application.Features;
    using DRAVANOR.MobileSens.SerialIf.Application.Sectors;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic;
    using DRAVANOR.SerialIf;

    /// <summary>
    /// Provides a set of helper methods for creating and parsing device export files.
    /// </summary>
    public static class DeviceExportHelpers
    {

        /// <summary>
        /// Adds a "Write Sector File" progress action to the group and passes it to the other
        /// overload. A null group gives a null action, so the write then runs without progress
        /// reporting.
        /// </summary>
        public static Result<IString> CreateSetupFile(string path, IControlData controlData, SectorCollectionOptions options, IActionGroup actionGroup) =>
           CreateSetupFile(path, controlData, options, actionGroup?.AddProgressAction("Write Sector File"));


        public static Result<IString> CreateSetupFile(string path, IControlData controlData, SectorCollectionOptions options, IProgressAction action)
        {
            // Runs before any sector file is created, as it does at the start of every Create and
            // Parse method in this class.
            MSSectorFileFactory.Setup();

            // The using disposes the progress action whether the write succeeds or fails. A null
            // action is allowed because using skips disposal of null.
            using var p = action;
            var file = SectorFileControlFactory.CreateFromData(path, controlData, SectorFileType.SETUP, options);
            // ControlDataWriter reports success as a bool. False becomes a fixed error message and
            // true becomes Result.Ok.
            return ControlDataWriter.Write(file, action) ? Result.Ok : Result.FromError("Failed to write sector file");
        }

        /// <summary>
        /// Only fills a container the caller supplies. Unlike CreateSetupFile, it writes nothing to
        /// disk and does not call the factory setup.
        /// </summary>
        public static void FillSetupControl(Application.Setup.SetupPackage setup, IControlData data)
        {
            data.Replace(new SetupFeature(setup));
        }

        /// <summary>
        /// Runs in three steps: read all export data from the device, build the PRI control in
        /// memory, and only then write. A failure in either of the first two steps returns before
        /// any file is written. The read steps add their progress actions to the group before the
        /// write action is added.
        /// </summary>
        public static async Task<Result<IString>> CreatePriFile(MobileSens mobileSens, string path, PriInfo priInfo, IActionGroup actionGroup, SectorCollectionOptions options = null)
        {
            MSSectorFileFactory.Setup();

            var exportDataRes = await ReadDeviceExportData(mobileSens, actionGroup);
            if (exportDataRes.IsError) return exportDataRes;

            // Fails when the record data or the configuration bytes cannot be parsed. Log, LTL and
            // counter parse failures do not stop it.
            var control = CreatePriControl(path, priInfo, exportDataRes.Value, options);
            if (control.IsError) return control;

            // The write action is added only after the control was built, so a failed parse leaves
            // no write step in the group.
            using (var ad = actionGroup?.AddProgressAction("Write Sector File"))
            {
                return ControlDataWriter.Write(control.Value, ad) ? Result.Ok
                    : Result.FromError("Failed to write sector file");
            }
        }


        /// <summary>
        /// Reads a PRI file into a sector file control. A null versions argument skips the version
        /// check. Otherwise the DeviceVersionFeature stored in the file must equal the one given.
        /// </summary>
        public static Result<ISectorFileControl, IString> ParsePriFile(string path, DeviceVersionFeature versions = null)
        {
            MSSectorFileFactory.Setup();

            try
            {
                // A null return from the reader is reported as a read failure rather than passed
                // on.
                var file = ControlDataReader.ReadPriFile(path, MobileSens.DeviceBrand, null);
                if (file == null)
                    return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Failed to read pri file");

                if (versions != null && !file.Data.Get<DeviceVersionFeature>().Equals(versions))
                    return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Version Missmatch");

                return Result<ISectorFileControl, IString>.FromResult(file);
            }
            catch (MissingFactoryException)
            {
                return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Unknown File Format");
            }
        }

        /// <summary>
        /// Builds a fresh ControlData for the device brand, fills it, and wraps it as a PRI sector
        /// file. A fill error is passed through, and no control is created in that case.
        /// </summary>
        private static Result<ISectorFileControl, IString> CreatePriControl(string path, PriInfo priInfo, DeviceExportData exportData, SectorCollectionOptions options)
        {
            var data = new ControlData(MobileSens.DeviceBrand);
            var fillRes = FillPriControl(priInfo, exportData, data);
            if (fillRes.IsError) return Result.FromError(fillRes.Error);
            return Result<ISectorFileControl, IString>.FromResult(SectorFileControlFactory.CreateFromData(path, data, SectorFileType.PRI, options));
        }

        /// <summary>
        /// Puts features into the container in this order: PriInfo, version, record, log, config,
        /// device info. A record parse failure or an unreadable configuration aborts the fill.
        /// Failures to parse logs, LTLs or counters are tolerated by substituting empty arrays or
        /// StatisticCounters.Default.
        /// </summary>
        public static Result<IString> FillPriControl(PriInfo priInfo, DeviceExportData exportData, IControlData data)
        {
            data.Replace(ToFeature(priInfo));
            data.Replace(exportData.Version.ToFeature());

            var recordData = exportData.GetRecordData();
            // Returning here leaves the PriInfo and version features already in the container.
            if (recordData.IsError) return Result.FromError(recordData.Error);
            data.Replace(new RecordFeature(recordData.Value, exportData.RecordData));
            var logs = exportData.ParseLogs();
            var ltls = exportData.ParseLTLs();
            var count = exportData.GetStatisticCounters();
            // Each parsed value is stored next to its raw bytes. For example, if StatData fails to
            // parse, LogFeature gets an empty StatisticLog array but still holds the unchanged
            // StatData bytes.
            data.Replace(new LogFeature(logs.IsOk? logs.Value : Array.Empty<StatisticLog>(), exportData.StatData, count.IsOk ? count.Value : StatisticCounters.Default, exportData.CountersData, ltls.IsOk ? ltls.Value : Array.Empty<StatisticLog>() , exportData.LTLData, exportData.CountMemInfoRaw, exportData.AlarmStateMemInfoRaw, exportData.StatMemInfoRaw, exportData.LTLMemInfoRaw));

            // GetConfiguration returns whatever ReadConfig gives, and a null here counts as
            // unreadable configuration.
            var config = exportData.GetConfiguration();
            // Returning here leaves PriInfo, version, record and log features in the container,
            // but no DeviceInfoFeature.
            if (config == null)
                return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Invalid Config Data");

            data.Replace(new ConfigFeature(config, exportData.ConfigData));
            // FactoryData and UserData can be null, because ReadDeviceExportData stores null when
            // either device read fails.
            data.Replace(new DeviceInfoFeature(exportData.FactoryData, exportData.UserData, exportData.FirmwareInfoData));

            return Result.Ok;
        }



        /// <summary>
        /// Same shape as CreatePriFile, but reads only the versions and the configuration block.
        /// CreateConfigControl returns no Result, so unreadable configuration surfaces as the
        /// IOException thrown in FillConfigControl and leaves this method.
        /// </summary>
        public static async Task<Result<IString>> CreateConfigFile(MobileSens mobileSens, string path, IActionGroup actionGroup, SectorCollectionOptions options = null)
        {
            MSSectorFileFactory.Setup();

            var exportDataRes = await ReadDeviceConfigDataAsync(mobileSens, actionGroup);
            if (exportDataRes.IsError) return exportDataRes;

            var control = CreateConfigControl(path, exportDataRes.Value, options);

            using (var ad = actionGroup?.AddProgressAction("Write Sector File"))
            {
                return ControlDataWriter.Write(control, ad) ? Result.Ok
                    : Result.FromError("Failed to write sector file");
            }
        }

        /// <summary>
        /// Mirrors ParsePriFile for config files: the same null check, the same optional version
        /// comparison and the same mapping of MissingFactoryException.
        /// </summary>
        public static Result<ISectorFileControl, IString> ParseConfigFile(string path, DeviceVersionFeature versions = null)
        {
            MSSectorFileFactory.Setup();

            try
            {
                var file = ControlDataReader.ReadConfigurationFile(path, MobileSens.DeviceBrand, null);
                if (file == null)
                    return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Failed to read config file");

                if (versions != null && !file.Data.Get<DeviceVersionFeature>().Equals(versions))
                    return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Version Missmatch");

                return Result<ISectorFileControl, IString>.FromResult(file);
            }
            catch (MissingFactoryException)
            {
                return FixedStringHelpers.ToFixedResult<ISectorFileControl>("Unknown File Format");
            }
        }

        /// <summary>
        /// Has no error path of its own and relies on FillConfigControl throwing.
        /// </summary>
        private static ISectorFileControl CreateConfigControl(string path, DeviceConfigData configData, SectorCollectionOptions options)
        {
            var data = new ControlData(MobileSens.DeviceBrand);
            FillConfigControl(configData, data);
            return SectorFileControlFactory.CreateFromData(path, data, SectorFileType.CONFIG, options);
        }

        /// <summary>
        /// The version feature goes in first. If the configuration then fails to parse, the
        /// IOException leaves the container holding only that version feature.
        /// </summary>
        public static void FillConfigControl(DeviceConfigData configData, IControlData data)
        {
            data.Replace(configData.Version.ToFeature());
            var configuration = GetConfiguration(configData) ?? throw new IOException("Invalid Config Data");
            data.Replace(new ConfigFeature(configuration, configData.ConfigData));
        }

        /// <summary>
        /// Adds a check on top of ParseConfigFileForConfig. When ConfigExtensions.IsValidFileName
        /// rejects the parsed configuration together with the path, the result becomes "Corrupted
        /// Config File". Parse errors pass through unchanged, because the check runs only on
        /// success.
        /// </summary>
        public static Result<Configuration, IString> ParseConfigurationFile(string path, DeviceVersionFeature versions = null)
        {
            var res = ParseConfigFileForConfig(path, versions);
            if (res.IsOk && !ConfigExtensions.IsValidFileName(res.Value, path))
                return FixedStringHelpers.ToFixedResult<Configuration>("Corrupted Config File");

            return res;
        }

        /// <summary>
        /// Chooses the parser by exact, case-sensitive extension match. Path.GetExtension keeps the
        /// leading dot, so "x.ms_pri" yields ".ms_pri" and goes to the PRI parser. "x.MS_PRI" gives
        /// an "Invalid File Type" error, and a path with no extension gives "Invalid File Type "
        /// followed by nothing.
        /// </summary>
        public static Result<Configuration, IString> ParseConfiguration(string path, DeviceVersionFeature versions)
        {
            var extension = Path.GetExtension(path);
            var configRes =
                extension == ".ms_cfg" ? ParseConfigFileForConfig(path, versions) :
                extension == ".ms_pri" ? ParsePriFileForConfig(path, versions) :
                FixedStringHelpers.ToFixedResult<Configuration>("Invalid File Type " + extension);

            if (configRes.IsError) return Result.FromError(configRes.Error);

            return configRes;
        }

        /// <summary>
        /// Reads the whole config file control, then extracts its ConfigFeature. If the feature is
        /// absent, the result is "Invalid Config Data". On success, the Configuration converts
        /// implicitly into an ok result.
        /// </summary>
        private static Result<Configuration, IString> ParseConfigFileForConfig(string path, DeviceVersionFeature versions = null)
        {
            var controlRes = ParseConfigFile(path, versions);
            if (controlRes.IsError) return Result.FromError(controlRes.Error);

            var control = controlRes.Value;
            if (!control.Data.TryGet<ConfigFeature>(out var config))
                return FixedStringHelpers.ToFixedResult<Configuration>("Invalid Config Data");

            return config.Configuration;
        }

        /// <summary>
        /// Same as the config variant, but takes the ConfigFeature that FillPriControl stored in
        /// the PRI file.
        /// </summary>
        private static Result<Configuration, IString> ParsePriFileForConfig(string path, DeviceVersionFeature versions = null)
        {
            var controlRes = ParsePriFile(path, versions);
            if (controlRes.IsError) return Result.FromError(controlRes.Error);

            var control = controlRes.Value;
            if (!control.Data.TryGet<ConfigFeature>(out var config))
                return FixedStringHelpers.ToFixedResult<Configuration>("Invalid Config Data");

            return config.Configuration;
        }

        /// <summary>
        /// Runs the version query and converts the result to a feature. A SerialIfError is returned
        /// unchanged.
        /// </summary>
        public static async Task<Result<DeviceVersionFeature, SerialIfError>> GetDeviceVersionFeatureAsync(MobileSens mobileSens, ICountAction action)
        {
            var version = await GetDeviceExportVersionAsync(mobileSens, action);
            if(version.IsError)
                return version.Error;

            return version.Value.ToFeature();
        }

        public static PriInfoFeature ToFeature(this PriInfo priInfo)
        {
            return new PriInfoFeature(priInfo);
        }

        /// <summary>
        /// Copies the six version values one to one into the feature.
        /// </summary>
        private static DeviceVersionFeature ToFeature(this DeviceExportVersion exportVesion)
        {
            return new DeviceVersionFeature(exportVesion.ProtoVersion,
                                            exportVesion.ServiceVersion,
                                            exportVesion.ApplVersion,
                                            exportVesion.ConfigVersion,
                                            exportVesion.RecordVersion,
                                            exportVesion.LogVersion);
        }

        /// <summary>
        /// The device must be open and in service mode. Otherwise WrongMode is returned before any
        /// query is sent. Six queries then run in a fixed order: three through SerialIf, three
        /// through ApplProto. Each success reports 1 to the action, so a full run reports 6. The
        /// first failure sets the action's error and returns, so later queries are never sent; for
        /// example, a failing config query leaves the count at 3.
        /// </summary>
        public static async Task<Result<DeviceExportVersion, SerialIfError>> GetDeviceExportVersionAsync(MobileSens mobileSens, ICountAction action)
        {
            if (!mobileSens.IsOpen || !mobileSens.IsService)
            {
                action?.SetError(Errors.GetErrorMessage(SerialIfError.DeviceExportErrorWrongMode));
                return SerialIfError.DeviceExportErrorWrongMode;
            }

            var protoVersionRes = await mobileSens.SerialIf.GetProtoVersionAsync();
            if (protoVersionRes.IsError)
            {
                action?.SetError(Errors.GetErrorMessage(protoVersionRes));
                return protoVersionRes.Error;
            }
            var protoVersion = protoVersionRes.Value;
            action?.Report(1);

            var modeVersionRes = await mobileSens.SerialIf.GetModeVersionAsync();
            if (modeVersionRes.IsError)
            {
                action?.SetError(Errors.GetErrorMessage(modeVersionRes));
                return modeVersionRes.Error;
            }
            // The mode version answer is what gets stored as the service version.
            var serviceVersion = modeVersionRes.Value;
            action?.Report(1);

            var applVersionRes = await mobileSens.SerialIf.GetApplVersionAsync();
            if (applVersionRes.IsError)
            {
                action?.SetError(Errors.GetErrorMessage(applVersionRes));
                return applVersionRes.Error;
            }
            var applVersion = applVersionRes.Value;
            action?.Report(1);

            var configVersionRes = await mobileSens.ApplProto.GetConfigVersionAsync();
            if (configVersionRes.IsError)
            {
                action?.SetError(Errors.GetErrorMessage(configVersionRes));
                return configVersionRes.Error;
            }
            var configVersion = configVersionRes.Value;
            action?.Report(1);

            var recordVersionRes = await mobileSens.ApplProto.GetRecordVersionAsync();
            if (recordVersionRes.IsError)
            {
                action?.SetError(Errors.GetErrorMessage(recordVersionRes));
                return recordVersionRes.Error;
            }
            var recordVersion = recordVersionRes.Value;
            action?.Report(1);

            var logVersionRes = await mobileSens.ApplProto.GetLogVersionAsync();
            if (logVersionRes.IsError)
            {
                action?.SetError(Errors.GetErrorMessage(logVersionRes));
                return logVersionRes.Error;
            }
            var logVersion = logVersionRes.Value;
            action?.Report(1);

            return new DeviceExportVersion(protoVersion, serviceVersion, applVersion, configVersion, recordVersion, logVersion);
        }

        /// <summary>
        /// Fetches, in order: versions, firmware info, records, statistics, counters, LTLs,
        /// configuration, factory and user data, and four raw memory-info blocks. Each fetch up to
        /// configuration gets its own progress action and returns a fixed message on failure.
        /// </summary>
        private static async Task<Result<DeviceExportData, IString>> ReadDeviceExportData(MobileSens mobileSens, IActionGroup actionGroup)
        {
            if (!mobileSens.IsOpen || !mobileSens.IsService)
            {
                // No sub-action exists yet at this point, so the error is set on the whole group.
                var errorMessage = FixedStringHelpers.ToFixedString("Invalid Device State");
                actionGroup?.SetError(errorMessage);
                return errorMessage.ToResult<DeviceExportData>();
            }

            var infoAction = actionGroup?.AddCountAction("Get Device Infos");

            var versionRes = await GetDeviceExportVersionAsync(mobileSens, infoAction);
            if (versionRes.IsError)
            {
                // The message embeds the SerialIfError text in parentheses.
                var errorMessage = FixedStringHelpers.ToFixedString($"Failed to get Firmware Info({Errors.GetErrorMessage(versionRes)})");
                infoAction?.SetError(errorMessage);
                return errorMessage.ToResult<DeviceExportData>();
            }

            var firmwareInfoDataRes = await mobileSens.SerialIf.GetFirmwareInfoRawAsync();
            if (firmwareInfoDataRes.IsError)
            {
                var errorMessage = FixedStringHelpers.ToFixedString("Failed to get Firmware Info");
                infoAction?.SetError(errorMessage);
                return errorMessage.ToResult<DeviceExportData>();
            }

            // Completed only after both the version query and the firmware info read have
            // succeeded.
            infoAction?.Complete();


            var recAction = actionGroup?.AddCountAction("Get Records");
            // The record, statistics and LTL actions are marked with SetByteHuman and handed to
            // the transfer calls. The counter and configuration steps use plain actions that only
            // complete or fail.
            recAction?.SetByteHuman();

            var recordsRes = await mobileSens.ApplProto.GetRecordsDataAsync(recAction);
            if (recordsRes.IsError)
            {
                recAction?.SetError();
                return FixedStringHelpers.ToFixedResult<DeviceExportData>("Failed to Get Records");
            }

            recAction?.Complete();
            var recData = recordsRes.Value.ToArray();




            var statAction = actionGroup?.AddCountAction("Get Statistics");
            statAction?.SetByteHuman();

            var statRes = await mobileSens.ApplProto.StatisticsGetDataAsync(statAction);
            if (statRes.IsError)
            {
                statAction?.SetError();
                return FixedStringHelpers.ToFixedResult<DeviceExportData>("Failed to Get Statistics");
            }

            statAction?.Complete();
            var statData = statRes.Value.ToArray();
            var countAction = actionGroup?.AddAction("Get Count");
            var countRes = await mobileSens.ApplProto.StatisticGetCountersDataAsync();
            if (countRes.IsError)
            {
                countAction?.SetError(Errors.GetErrorMessage(countRes.Error));
                return FixedStringHelpers.ToFixedResult<DeviceExportData>("Failed to Get Counters");
            }

            // Counter and configuration results expose their bytes through Payload. Record,
            // statistics and LTL results are converted directly.
            var countData = countRes.Value.Payload.ToArray();


            countAction?.Complete();


            var ltlAction = actionGroup?.AddCountAction("Get LTLs");
            ltlAction?.SetByteHuman();

            var ltlRes = await mobileSens.ApplProto.LTLGetDataAsync(ltlAction);
            if (ltlRes.IsError)
            {
                ltlAction?.SetError(Errors.GetErrorMessage(ltlRes.Error));
                return FixedStringHelpers.ToFixedResult<DeviceExportData>("Failed to Get LTLs");
            }

            var ltlData = ltlRes.Value.ToArray();

            ltlAction?.Complete();

            var configAction = actionGroup?.AddAction("Get Configuration");

            var configRes = await mobileSens.ApplProto.ConfigGetDataAsync();
            if (configRes.IsError)
            {
                configAction?.SetError();
                return FixedStringHelpers.ToFixedResult<DeviceExportData>("Failed to Get Config");
            }

            var configData = configRes.Value.Payload.ToArray();
            configAction?.Complete();

            var factoryAction = actionGroup?.AddAction("Factory Data");
            // These two results are not checked. On error, null goes into DeviceExportData, the
            // export continues, and the action completes either way.
            var factoryDataRes = await DeviceDataFactoryHelpers.DeviceDataFactoryGetAsync(mobileSens.ApplProto);
            var userDataRes = await DeviceDataUserHelpers.DeviceDataUserGetAsync(mobileSens.ApplProto);
            factoryAction?.Complete();

            // The four memory-info reads have no progress action. On error they return the
            // converted SerialIfError without marking any action as failed.
            var countRawResult = await mobileSens.ApplProto.StatisticsGetInfoRawAsync(LogMemory.Counter);
            if (countRawResult.IsError) { return countRawResult.Error.GetResult<DeviceExportData>(); }
            var countMemInfoRaw = countRawResult.Value;

            var statRawResult = await mobileSens.ApplProto.StatisticsGetInfoRawAsync(LogMemory.Statistic);
            if (statRawResult.IsError) { return statRawResult.Error.GetResult<DeviceExportData>(); }

            var statMemInfoRaw = statRawResult.Value;

            var alarmStateRawResult = await mobileSens.ApplProto.StatisticsGetInfoRawAsync(LogMemory.AlarmState);

            if (alarmStateRawResult.IsError) { return alarmStateRawResult.Error.GetResult<DeviceExportData>(); }

            var alarmStateMemInfoRaw = alarmStateRawResult.Value;

            var ltlRawResult = await mobileSens.ApplProto.LTLGetInfoRawAsync(LogMemory.LongTermLog);
            if (ltlRawResult.IsError) { return ltlRawResult.Error.GetResult<DeviceExportData>(); }
            var ltlMemInfoRaw = ltlRawResult.Value;
            // The constructor takes the memory-info blocks as counter, alarm-state, statistic,
            // LTL, which differs from the read order of counter, statistic, alarm-state, LTL.
            return new DeviceExportData(versionRes.Value, recData, statData, countData, ltlData, configData, firmwareInfoDataRes.Value, factoryDataRes.IsError ? null : factoryDataRes.Value, userDataRes.IsError ? null : userDataRes.Value, countMemInfoRaw, alarmStateMemInfoRaw, statMemInfoRaw, ltlMemInfoRaw);


        }

        /// <summary>
        /// A lighter export: state check, versions, then configuration only. An invalid state
        /// returns an error without touching the action group.
        /// </summary>
        public static async Task<Result<DeviceConfigData, IString>> ReadDeviceConfigDataAsync(MobileSens mobileSens, IActionGroup actionGroup)
        {
            if (!mobileSens.IsOpen || !mobileSens.IsService)
                return FixedStringHelpers.ToFixedResult<DeviceConfigData>("Invalid Device State");

            var infoAction = actionGroup?.AddCountAction("Get Device Infos");

            var versionRes = await GetDeviceExportVersionAsync(mobileSens, infoAction);
            if (versionRes.IsError)
            {
                var errorMessage = FixedStringHelpers.ToFixedString($"Failed to get Firmware Info({Errors.GetErrorMessage(versionRes)})");
                infoAction?.SetError(errorMessage);
                return errorMessage.ToResult<DeviceConfigData>();
            }

            var configAction = actionGroup?.AddAction("Get Configuration");

            var configRes = await mobileSens.ApplProto.ConfigGetDataAsync();
            if (configRes.IsError)
            {
                configAction?.SetError();
                return FixedStringHelpers.ToFixedResult<DeviceConfigData>("Failed to Get Config");
            }

            var configData = configRes.Value.Payload.ToArray();
            configAction?.Complete();

            return new DeviceConfigData(versionRes.Value, configData);
        }

        /// <summary>
        /// Wraps the configuration bytes in a stream and reader and parses them. Callers treat a
        /// null result as invalid configuration.
        /// </summary>
        private static Configuration GetConfiguration(this DeviceConfigData data)
        {
            using var s = new MemoryStream(data.ConfigData);
            using var bw = new BinaryReader(s);

            return bw.ReadConfig();
        }

        private static Configuration GetConfiguration(this DeviceExportData data)
        {
            using var s = new MemoryStream(data.ConfigData);
            using var bw = new BinaryReader(s);

            return bw.ReadConfig();
        }

        /// <summary>
        /// Parses StatData in memory. The stream is disposed when the parse returns.
        /// </summary>
        private static Result<StatisticLog[], IString> ParseLogs(this DeviceExportData data)
        {
            using var s = new MemoryStream(data.StatData);
            return s.ParseStatisticLogs();
        }

        private static Result<StatisticLog[], IString> ParseLTLs(this DeviceExportData data)
        {
            using var s = new MemoryStream(data.LTLData);
            return s.ParseLTLLogs();
        }

        /// <summary>
        /// Returns a Result instead of throwing, which lets FillPriControl fall back to
        /// StatisticCounters.Default.
        /// </summary>
        private static Result<StatisticCounters, IString> GetStatisticCounters(this DeviceExportData data)
        {
            using var s = new MemoryStream(data.CountersData);
            using var bw = new BinaryReader(s);
            return bw.TryReadStatisticCounters();
        }

        private static Result<RecordData, IString> GetRecordData(this DeviceExportData exportData)
        {
            using var recStream = new MemoryStream(exportData.RecordData);
            // leaveOpen is true, so disposing the reader does not close the stream. The stream's
            // own using disposes it afterwards.
            using var recReader = new BinaryReader(recStream, System.Text.Encoding.Default, true);

            return recReader.ParseRecordData();
        }

        /// <summary>
        /// Compares the six version values pairwise, and the &amp;&amp; chain stops at the first
        /// mismatch.
        /// </summary>
        public static bool Equals(this DeviceExportVersion exVersion, DeviceVersionFeature other)
        {
            return exVersion.ProtoVersion.Equals(other.ProtoVersion) &&
                   exVersion.ServiceVersion.Equals(other.ServiceVersion) &&
                   exVersion.ApplVersion.Equals(other.ApplVersion) &&
                   exVersion.ConfigVersion.Equals(other.ConfigVersion) &&
                   exVersion.RecordVersion.Equals(other.RecordVersion) &&
                   exVersion.LogVersion.Equals(other.LogVersion);
        }
    }


}
