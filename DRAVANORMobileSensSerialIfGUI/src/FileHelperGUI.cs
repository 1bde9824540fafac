/*
 * Collects the file dialogs and configuration upload used by the GUI. The public Load extensions
 * wrap the private worker of the same name in an action added to the given action group and record
 * its error there. Each worker checks that the device is open and in service mode, asks the user
 * for a file and reads the device's version feature. It then parses the file against that feature
 * and writes and saves the configuration through the shared LoadConfigAsync. The remaining methods
 * open or create files of one type each and return Nothing when the user cancels.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.SerialIf;
using System.Threading.Tasks;
using static DRAVANOR.FixedStringHelpers;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public static class FileHelperGUI
    {
        /// <summary>
        /// The action is disposed when the call returns, and only a failed load marks it with an
        /// error. The call resolves to the private parameterless overload below.
        /// </summary>
        public static async Task LoadConfigFileAsync(this MobileSens Device, IActionGroup actionGroup)
        {
            using (IAction action = actionGroup.AddAction("Load Configuration".ToFixedString()))
            {
                Result<IString> res = await Device.LoadConfigFileAsync();
                if (res.IsError)
                {
                    action.SetError(res.Error);
                }
            }
        }

        public static async Task LoadConfigFileAsyncSynozoEdition(this MobileSens Device, IActionGroup actionGroup)
        {
            using (IAction action = actionGroup.AddAction("Load Configuration".ToFixedString()))
            {
                Result<IString> res = await Device.LoadConfigFileAsyncSynozoEdition();
                if (res.IsError)
                {
                    action.SetError(res.Error);
                }
            }
        }
        /// <summary>
        /// Same wrapper as above, for the worker that also accepts .ms_pri files.
        /// </summary>
        public static async Task LoadConfigAsync(this MobileSens Device, IActionGroup actionGroup)
        {
            using (IAction action = actionGroup.AddAction("Load Configuration".ToFixedString()))
            {
                Result<IString> res = await Device.LoadConfigAsync();
                if (res.IsError)
                {
                    action.SetError(res.Error);
                }
            }
        }
        /// <summary>
        /// Unlike the other workers, a cancelled file choice returns Ok here, and the file is
        /// parsed with ParseConfiguration instead of ParseConfigurationFile.
        /// </summary>
        private static async Task<Result<IString>> LoadConfigAsync(this MobileSens device)
        {
            if (device.IsOpen == false || !device.IsService)
                return Result<IString>.FromError("invalid device state".ToFixedString());
            string? path = FileRequests.OpenFile(title: "Choose Config File".ToFixedString(),
                filter: "Config File/Pri File(*.ms_cfg;*.ms_pri)|*.ms_cfg;*.ms_pri");
            if (path == null)
            {
                return Result<IString>.Ok;
            }

            Result<Application.Features.DeviceVersionFeature, SerialIfError> version = await DeviceExportHelpers.GetDeviceVersionFeatureAsync(device, null);
            if (version.IsError)
                return Errors.GetErrorResult<Application.Features.DeviceVersionFeature>(version);

            Result<Configuration, IString> configFile = DeviceExportHelpers.ParseConfiguration(path, version.Value);
            if (configFile.IsError)
                return configFile.ToResult();
            // Only .ms_cfg files are checked against their configuration name. A mismatch produces
            // a warning, but the configuration is still written.
            if (System.IO.Path.GetExtension(path) == ".ms_cfg" && configFile.Value.IsValidFileName(path) == false)
            {
                MessageService.Current.Send(MessageType.Warning, "Corrupt Config File".ToFixedString(),
                    $"Config Name({configFile.Value.Name}) does not match File Name {System.IO.Path.GetFileName(path)}. As this is the Control the config is written anyways".ToFixedString());
            }
            return await LoadConfigAsync(device, configFile.Value);
        }
        /// <summary>
        /// A cancelled file choice returns an "Aborted" result instead of Ok.
        /// </summary>
        private static async Task<Result<IString>> LoadConfigFileAsync(this MobileSens device)
        {
            if (device.IsOpen == false || !device.IsService)
                return "invalid device state".ToFixedResult();

            string? path = FileRequests.OpenFile(title: "Choose Config File".ToFixedString(),
                filter: "Mobile Sens Export File(*.ms_cfg)|*.ms_cfg");

            if (path == null)
            {
                return "Aborted".ToFixedResult();
            }
            Result<Application.Features.DeviceVersionFeature, SerialIfError> version = await DeviceExportHelpers.GetDeviceVersionFeatureAsync(device, null);
            if (version.IsError)
                return Errors.GetErrorResult<Application.Features.DeviceVersionFeature>(version);

            Result<Configuration, IString> configFile = DeviceExportHelpers.ParseConfigurationFile(path, version.Value);

            if (configFile.IsError)
                return Result<IString>.FromError(configFile.Error);

            return await LoadConfigAsync(device, configFile.Value);
        }

        /// <summary>
        /// Same steps as LoadConfigFileAsync, plus a check of the LTL settings before anything is
        /// written to the device.
        /// </summary>
        private static async Task<Result<IString>> LoadConfigFileAsyncSynozoEdition(this MobileSens device)
        {
            if (device.IsOpen == false || !device.IsService)
                return "invalid device state".ToFixedResult();

            string? path = FileRequests.OpenFile(title: "Choose Config File".ToFixedString(),
                filter: "Mobile Sens Export File(*.ms_cfg)|*.ms_cfg");

            if (path == null)
            {
                return "Aborted".ToFixedResult();
            }
            Result<Application.Features.DeviceVersionFeature, SerialIfError> version = await DeviceExportHelpers.GetDeviceVersionFeatureAsync(device, null);
            if (version.IsError)
                return Errors.GetErrorResult<Application.Features.DeviceVersionFeature>(version);


            Result<Configuration, IString> configFile = DeviceExportHelpers.ParseConfigurationFile(path, version.Value);


            if (configFile.IsError)
                return Result<IString>.FromError(configFile.Error);

            // Only PollingTimeSec 60 combined with DeltaTempDegCelcius exactly 300.0 is accepted,
            // and the three branches name which of the two values differ. Example: 60 with 250.0
            // fails on the delta only, while 30 with 250.0 fails on both.
            if (configFile.Value.LTL.PollingTimeSec != 60 && configFile.Value.LTL.DeltaTempDegCelcius == 300.0)
            {
                return "Illegal Temperature Polling Time".ToFixedResult();
            }
            else if (configFile.Value.LTL.PollingTimeSec == 60 && configFile.Value.LTL.DeltaTempDegCelcius != 300.0)
            {
                return "Illegal Temperature Delta Value".ToFixedResult();
            }
            else if (configFile.Value.LTL.PollingTimeSec != 60 && configFile.Value.LTL.DeltaTempDegCelcius != 300.0)
            {
                return "Illegal Temperature Polling Time and illegal Temperature Delta Value".ToFixedResult();
            }

            return await LoadConfigAsync(device, configFile.Value);
        }

        /// <summary>
        /// Shared last step: the configuration is set first and saved only if setting succeeded.
        /// Either failure is reported with a fixed message, and the device error itself is not
        /// passed on.
        /// </summary>
        private static async Task<Result<IString>> LoadConfigAsync(MobileSens device, Configuration configuration)
        {
            if (device.IsService == false)
            {
                return "Invalid Mode".ToFixedResult();
            }
            if ((await device.ApplProto.ConfigSetAsync(configuration)).IsError)
            {
                return "Failed Settings Config".ToFixedResult();
            }
            if ((await device.ApplProto.ConfigSaveAsync()).IsError)
            {
                return "Failed Saving Config".ToFixedResult();
            }
            return Result<IString>.Ok;
        }
        /// <summary>
        /// Offers both .hex and .seex images, while GetDravanorHexFile below offers only .seex.
        /// </summary>
        public static Maybe<string> GetImageFile()
        {
            string? path = FileRequests.OpenFile(
            filter: "Image File(*.hex;*.seex)|*.hex;*.seex", title: "Choose Image File".ToFixedString());
            if (path == null)
            {
                return Maybe<string>.Nothing;
            }
            return path;
        }
        public static Maybe<string> GetDravanorHexFile()
        {
            string? path = FileRequests.OpenFile(
            filter: "DravanorHex Image(*.seex)|*.seex", title: "Choose Image File".ToFixedString());
            if (path == null)
            {
                return Maybe<string>.Nothing;
            }
            return path;
        }
        public static Maybe<string> GetRawBinaryFile()
        {
            string? path = FileRequests.OpenFile(
            filter: "MobileSensRawData (*.msrd)|*.msrd", title: "Choose Raw Record Export".ToFixedString());
            if (path == null)
            {
                return Maybe<string>.Nothing;
            }
            return path;
        }
        /// <summary>
        /// Cancelling the file choice becomes the error string "Aborted"; otherwise the image is
        /// loaded from the chosen path.
        /// </summary>
        public static Result<UpdaterImage, string> LoadUpdaterImage()
        {
            Maybe<string> file = GetImageFile();
            return file.Match(path => LoadUpdaterImage(path),
                () => "Aborted");
        }
        public static Result<UpdaterImage, string> LoadUpdaterImage(string path)
        {
            return UpdateHelper.LoadUpdaterImage(path);
        }
        /// <summary>
        /// On success the loaded image is returned together with the path it came from.
        /// </summary>
        public static Result<(UpdaterImage img, string path), string> LoadUpdaterImagePath(string path)
        {
            return UpdateHelper.LoadUpdaterImage(path).Match(img => (img, path));
        }
        public static Maybe<string> GetSetupFilePath()
        {
            string? path = FileRequests.OpenFile(
                filter: "Mobile Sens Setup File(*.ms_setup)|*.ms_setup",
                title: "Choose Setup File".ToFixedString());
            if (path == null)
            {
                return Maybe<string>.Nothing;
            }
            return path;
        }
        /// <summary>
        /// Suggests a file name built from setupName with the .ms_setup extension. The user may
        /// still choose another name or cancel.
        /// </summary>
        public static Maybe<string> CreateSetupFilePath(string setupName)
        {
            string? path = FileRequests.NewFile(Application.Setup.SetupPackageExtensions.GenFileName(setupName, ".ms_setup"),
                "Mobile Sens Setup File(*.ms_setup)|*.ms_setup",
                "Create Setup File".ToFixedString());
            if (path == null)
            {
                return Maybe<string>.Nothing;
            }
            return path;
        }
        public static Maybe<string> GetSetupPluginFile()
        {
            string? path = FileRequests.OpenFile(filter: "SetupPlugin(*.ms_setup_ext)|*.ms_setup_ext",
                title: "Choose Plugin File".ToFixedString());
            if(path == null)
            {
                return Maybe<string>.Nothing;
            }
            return path;
        }
    }
}
