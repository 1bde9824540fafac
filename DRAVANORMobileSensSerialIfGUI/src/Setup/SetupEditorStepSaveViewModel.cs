/*
 * Saves the setup built in the editor to a setup file. It asks for a path based on the setup name
 * and copies the original device's version and configuration into a new ControlData. It reads the
 * firmware image and plugin files when they are chosen, and wraps everything in a SetupFeature
 * that DeviceExportHelpers writes to disk. All input comes from the shared
 * SetupEditorSetupDataViewModel. Progress and errors appear as actions in the step's action group.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using System.IO;
using static DRAVANOR.FixedStringHelpers;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    internal sealed class SetupEditorStepSaveViewModel : StepNavigationActionGroupSyncStepViewModel
    {
        private readonly SetupEditorSetupDataViewModel SetupData;

        public SetupEditorStepSaveViewModel(SetupEditorSetupDataViewModel setupData)
            : base("Save Setup".ToFixedString())
        {
            SetupData = setupData;
        }

        protected override StepNavigationStepResult Execute(IActionGroup actionGroup)
        {
            // If no path is returned, the step aborts before any action is added or any file is
            // read.
            Maybe<string> path = FileHelperGUI.CreateSetupFilePath(SetupData.Name);
            if (path.IsNothing)
            {
                return StepNavigationStepResult.Abort;
            }

            ControlData outputData = new(MobileSens.DeviceBrand);

            // Actions are added up front, each only when its part is selected, so the group lists
            // every planned part before work starts; the write action is always added and goes to
            // the writer for progress.
            IAction? configAction = SetupData.HasConfig ? actionGroup.AddAction("Add Configurtion".ToFixedString()) : null;
            ICountAction? imageAction = SetupData.UpdateFirmware ? actionGroup.AddCountAction("Add Firmware Image".ToFixedString()) : null;
            ICountAction? pluginAction = SetupData.UsePlugin ? actionGroup.AddCountAction("Add Plugin".ToFixedString()) : null;
            IProgressAction writeAction = actionGroup.AddProgressAction("Write Sector File".ToFixedString());

            // DeviceVersion is copied whether or not a configuration exists.
            outputData.Replace(SetupData.DeviceVersion);
            if (SetupData.HasConfig)
            {
                outputData.Replace(SetupData.ConfigFeature);
                // configAction is non-null here because it was created under the same HasConfig
                // test.
                configAction.Complete();
            }

            byte[]? firmwareImage = null;
            if (imageAction is not null)
            {
                // The using block disposes the count action when the block is left, including on
                // the early error return.
                using (imageAction)
                {
                    // The image is parsed again at save time, without the version check of
                    // VerifyImagePath; a parse error is shown on the image action and ends the
                    // step, leaving the plugin and write actions unrun.
                    Result<UpdaterImage, IString> parseResult = UpdateHelper.ParseImage(SetupData.ImagePath);
                    if (parseResult.IsError)
                    {
                        imageAction.SetError(parseResult.Error);
                        return StepNavigationStepResult.Error;
                    }

                    // The raw file bytes, not the parsed image, go into the package.
                    firmwareImage = File.ReadAllBytes(SetupData.ImagePath);
                }
            }

            byte[]? pluginBinary = null;
            if (pluginAction is not null)
            {
                using (pluginAction)
                {
                    // The plugin is loaded again as a validity check; only its file bytes are
                    // stored.
                    Result<ISetupPlugin, IString> parseResult = SetupCreateHelpers.ParsePlugin(SetupData.PluginPath);
                    if (parseResult.IsError)
                    {
                        pluginAction.SetError(parseResult.Error);
                        return StepNavigationStepResult.Error;
                    }

                    pluginBinary = File.ReadAllBytes(SetupData.PluginPath);
                }
            }

            // Each filter gets null when its Use flag is off, so UseSerial false gives a null
            // serial even if Serial holds text; Description is already null when UseDescription is
            // off.
            SetupFeature setupFeature = new(SetupPackage.Create(SetupData.Name,
                                                                SetupData.Configure,
                                                                SetupData.Description,
                                                                SetupData.UseSerial ? SetupData.Serial : null,
                                                                SetupData.UseMinVersion ? SetupData.MinVersion.Version : null,
                                                                SetupData.UseMaxVersion ? SetupData.MaxVersion.Version : null,
                                                                firmwareImage,
                                                                pluginBinary));
            outputData.Replace(setupFeature);

            // Only whether the write result is an error decides between Error and Ok.
            return DeviceExportHelpers.CreateSetupFile(path.Value, outputData, SetupData.Options, writeAction).IsError
                ? StepNavigationStepResult.Error
                : StepNavigationStepResult.Ok;
        }
    }
}
