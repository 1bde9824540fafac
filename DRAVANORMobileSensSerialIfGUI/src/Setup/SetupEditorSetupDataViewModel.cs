using DRAVANOR.Device.Sectors;
using OxyPlot.Series;
using Microsoft.Win32;
using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.GUI;
using DRAVANOR.GUI.Error;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using OxyPlot;
using DRAVANOR.Plugin;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using static DRAVANOR.FixedStringHelpers;
using DRAVANOR.SerialIf.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// ViewModel for a step in the SetupEditor
    /// </summary>
    internal sealed class SetupEditorSetupDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Errors for this ViewModel
        /// </summary>
        public ErrorsCollector Errors { get; }
        /// <summary>
        /// Sector collection options for export
        /// </summary>
        public SectorCollectionOptions Options { get; }

        #region Device Data

        /// <summary>
        /// Version Feature of the original device
        /// </summary>
        public DeviceVersionFeature? DeviceVersion { get; private set; } = null;

        /// <summary>
        /// True, if the original device has a Configuration Feature
        /// </summary>
        [MemberNotNullWhen(true, nameof(ConfigFeature), nameof(Configuration), nameof(ConfigurationRaw))]
        public bool HasConfig => ConfigFeature is not null;

        /// <summary>
        /// Configuration Feature of the original device
        /// </summary>
        public ConfigFeature? ConfigFeature { get; private set; } = null;

        /// <summary>
        /// Configuration of the original device
        /// </summary>
        public Configuration? Configuration => ConfigFeature?.Configuration;

        /// <summary>
        /// Configuration ViewModel
        /// </summary>
        public ConfigViewModel? _ConfigurationVM = null;

        /// <summary>
        /// Configuration ViewModel
        /// </summary>
        public ConfigViewModel? ConfigurationVM
        {
            get => _ConfigurationVM;
            set => SetProperty(ref _ConfigurationVM, value);
        }

        /// <summary>
        /// Raw Configuration of the original device
        /// </summary>
        public byte[]? ConfigurationRaw => ConfigFeature?.ConfigurationRaw;

        /// <summary>
        /// True, if the config Section should be saved in the Setup
        /// </summary>
        private bool _Configure = true;

        /// <summary>
        /// True, if the config Section should be saved in the Setup
        /// </summary>
        public bool Configure
        {
            get => _Configure;
            set => SetProperty(ref _Configure, value);
        }

        /// <summary>
        /// Sets the original device data
        /// </summary>
        /// <param name="data"> original device data</param>
        public void SetConfiguration(IControlDataReadOnly data)
        {
            // Get throws nothing we handle here, so a device without a version feature is not
            // supported, while the configuration feature is optional and may stay null.
            DeviceVersionFeature version = data.Get<DeviceVersionFeature>();
            data.TryGet<ConfigFeature>(out ConfigFeature? config);

            // Both features are replaced together, so a second call with data lacking a
            // configuration clears the previous ConfigFeature and makes HasConfig false.
            DeviceVersion = version;
            ConfigFeature = config;

            // ConfigurationVM is only replaced when a configuration exists; otherwise the view
            // model from an earlier call is kept.
            if (HasConfig)
            {
                ConfigurationVM = ConfigViewModelFactory.CreateConfigViewModel(Configuration);
            }
        }

        #endregion

        #region Description

        /// <summary>
        /// True, if the description should be saved in the Setup
        /// </summary>
        private bool _UseDescription = true;

        /// <summary>
        /// True, if the description should be saved in the Setup
        /// </summary>
        [MemberNotNullWhen(true, nameof(DocumentXAML))]
        public bool UseDescription
        {
            get => _UseDescription;
            set => SetProperty(ref _UseDescription, value);
        }

        /// <summary>
        /// Description of the setup as XML
        /// </summary>
        public string? documentXAML = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"></FlowDocument>";

        /// <summary>
        /// Description of the setup as XML
        /// </summary>
        public string? DocumentXAML
        {
            get => documentXAML;
            set => SetProperty(ref documentXAML, value);
        }

        /// <summary>
        /// Description of the setup as XML
        /// </summary>
        public string? Description => UseDescription ? DocumentXAML : null;

        #endregion

        #region Data Errors

        /// <summary>
        /// Collections of ErrorHandlers
        /// </summary>
        public IErrorCollection DataErrors => _DataErrors;

        /// <summary>
        /// Collections of ErrorHandlers
        /// </summary>
        private readonly ErrorCollection _DataErrors;

        #endregion

        #region Name

        /// <summary>
        /// Error Handling for Name
        /// </summary>
        public ErrorHandlerViewModel<string> SetupNameError { get; }

        /// <summary>
        /// Backing string for Name
        /// </summary>
        private string _Name = "";

        /// <summary>
        /// Name of the Setup
        /// </summary>
        public string Name
        {
            get => _Name;
            // Writes go through the error handler, which stores the value into _Name and then runs
            // VerifySetupName, so the backing field is never set directly.
            set => SetupNameError.Value = value;
        }

        /// <summary>
        /// Verification function for Name
        /// </summary>
        /// <returns>True if the entered value is valid</returns>
        private Result<IString> VerifySetupName()
        {
            // The handler sets the backing field without raising change notification, so the
            // verifier raises it for Name before validating.
            OnPropertyChanged(nameof(Name));
            // Length counts UTF-16 characters; "Test" (4) is rejected, "Test1" (5) passes.
            if (Name.Length < 5)
            {
                return Result<IString>.FromError("Setup Name has to be at least 5 characters".ToFixedString());
            }

            return Result<IString>.Ok;
        }

        #endregion

        #region Firmware Image

        /// <summary>
        /// True, if the image in this Setup will be used
        /// </summary>
        private bool _UpdateFirmware = false;

        /// <summary>
        /// True, if the image in this Setup will be used
        /// </summary>
        public bool UpdateFirmware
        {
            get => _UpdateFirmware;
            // Toggling the flag revalidates the image path, so an invalid path error appears or
            // clears as soon as firmware updating is switched on or off.
            set => SetProperty(ref _UpdateFirmware, value, () => ImagePathError.Validate());
        }

        /// <summary>
        /// Error Handling for File Path of the Image File
        /// </summary>
        public ErrorHandlerViewModel<string> ImagePathError { get; }

        /// <summary>
        /// Command for selecting file path of the Image File
        /// </summary>
        public RelayCommand SelectImagePathCmd { get; }


        /// <summary>
        /// Backing String for File Path of the Image
        /// </summary>
        private string _ImagePath = "";

        /// <summary>
        /// File Path of the Image File
        /// </summary>
        public string ImagePath
        {
            get => _ImagePath;
            set => ImagePathError.Value = value;
        }

        /// <summary>
        /// Verification function for File Path of the Image File
        /// </summary>
        /// <returns>True if the entered value is valid</returns>
        private Result<IString> VerifyImagePath()
        {
            OnPropertyChanged(nameof(ImagePath));
            // With firmware updating off any path, including an empty one, is accepted.
            if (UpdateFirmware is false)
            {
                return Result<IString>.Ok;
            }

            Result<UpdaterImage, IString> result = UpdateHelper.ParseImage(ImagePath);
            if (result.IsError)
            {
                return Result<IString>.FromError(result.Error);
            }

            // The image must carry exactly the application version of the device the setup was
            // read from; with no DeviceVersion set, Equals against null fails and every image is
            // rejected.
            if (result.Value.Version.Equals(DeviceVersion?.ApplVersion) is false)
            {
                return Result<IString>.FromError("The Version of the selected image does not match the Device Version".ToFixedString());
            }

            return Result<IString>.Ok;
        }

        /// <summary>
        /// Function called if SelectImagePathCmd is executed
        /// </summary>
        private void OnSelectImagePath()
        {
            // Only a chosen file is assigned; cancelling the dialog leaves ImagePath and its error
            // state unchanged.
            FileHelperGUI.GetDravanorHexFile()
                         .Match(str => ImagePath = str);
        }

        #endregion

        #region Plugin

        /// <summary>
        /// True, if the plugin in this Setup will be used
        /// </summary>
        private bool _UsePlugin = false;

        /// <summary>
        /// True, if the plugin in this Setup will be used
        /// </summary>
        public bool UsePlugin
        {
            get => _UsePlugin;
            // Toggling the flag revalidates the plugin path, so its error follows the switch
            // immediately.
            set => SetProperty(ref _UsePlugin, value, () => PluginPathError.Validate());
        }

        /// <summary>
        /// Error Handling for File Path of the Plugin File
        /// </summary>
        public ErrorHandlerViewModel<string> PluginPathError { get; }

        /// <summary>
        /// Command for selecting file path of the Plugin File
        /// </summary>
        public RelayCommand SelectPluginPathCmd { get; }


        /// <summary>
        /// Backing string for File Path of the Plugin File
        /// </summary>
        private string _PluginPath = "";

        /// <summary>
        /// File Path of the Plugin File
        /// </summary>
        public string PluginPath
        {
            get => _PluginPath;
            set => PluginPathError.Value = value;
        }

        /// <summary>
        /// Verification function for File Path of the Plugin File
        /// </summary>
        /// <returns>True if the entered value is valid</returns>
        private Result<IString> VerifyPluginPath()
        {
            OnPropertyChanged(nameof(PluginPath));
            // With the plugin switched off any path is accepted.
            if (UsePlugin is false)
            {
                return Result<IString>.Ok;
            }

            // Validation actually loads the plugin, so every edit of the path or toggle of
            // UsePlugin loads the file again.
            Result<ISetupPlugin, IString> result = SetupCreateHelpers.ParsePlugin(PluginPath);
            if (result.IsError)
            {
                return Result<IString>.FromError(result.Error);
            }

            return Result<IString>.Ok;
        }

        /// <summary>
        /// Function called if SelectPluginPathCmd is executed
        /// </summary>
        private void OnSelectPluginPath()
        {
            FileHelperGUI.GetSetupPluginFile()
                         .Match(str => PluginPath = str);
        }

        #endregion

        #region Device Filter

        /// <summary>
        /// True, if the Device Serial should be used as Filter
        /// </summary>
        private bool _UseSerial = false;

        /// <summary>
        /// True, if the DeviceSerial should be used as Filter
        /// </summary>
        public bool UseSerial
        {
            get => _UseSerial;
            set => SetProperty(ref _UseSerial, value);
        }

        /// <summary>
        /// Backing string for the DeviceSerial filter
        /// </summary>
        public string? _Serial = "";

        /// <summary>
        /// Device Serial filter
        /// </summary>
        public string? Serial
        {
            get => _Serial;
            set => SetProperty(ref _Serial, value);
        }

        /// <summary>
        /// True, if the min Applversion should be used as Filter
        /// </summary>
        private bool _UseMinVersion = false;

        /// <summary>
        /// True, if the min Applversion should be used as Filter
        /// </summary>
        public bool UseMinVersion
        {
            get => _UseMinVersion;
            set => SetProperty(ref _UseMinVersion, value);
        }

        /// <summary>
        /// Min Applversion filter
        /// </summary>
        public VersionViewModel MinVersion { get; }

        /// <summary>
        /// True, if the max Applversion should be used as Filter
        /// </summary>
        private bool _UseMaxVersion = false;

        /// <summary>
        /// True, if the max Applversion should be used as Filter
        /// </summary>
        public bool UseMaxVersion
        {
            get => _UseMaxVersion;
            set => SetProperty(ref _UseMaxVersion, value);
        }

        /// <summary>
        /// Max Applversion filter
        /// </summary>
        public VersionViewModel MaxVersion { get; }

        #endregion

        public SetupEditorSetupDataViewModel(SectorCollectionOptions options)
        {
            Options = options;

            // Each handler reads the current value, writes only the backing field and validates;
            // the setters of the public properties route through these handlers.
            SetupNameError = new(() => _Name, value => _Name = value, VerifySetupName);
            ImagePathError = new(() => ImagePath, value => _ImagePath = value, VerifyImagePath);
            SelectImagePathCmd = new(OnSelectImagePath);

            PluginPathError = new(() => PluginPath, value => _PluginPath = value, VerifyPluginPath);
            SelectPluginPathCmd = new(OnSelectPluginPath);

            // Only name, image path and plugin path take part in error collection; serial and
            // version filters are not validated here.
            _DataErrors = new ErrorCollection(SetupNameError,
                                              ImagePathError,
                                              PluginPathError);

            Errors = new ErrorsCollector(_DataErrors);


            MinVersion = new VersionViewModel();
            MaxVersion = new VersionViewModel();
        }
    }
}
