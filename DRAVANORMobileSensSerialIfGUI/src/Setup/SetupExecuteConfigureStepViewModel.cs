/*
 * Writes the setup's stored configuration to the connected device inside the control's
 * TaskHandler. The write sits between the PreConfigAsync and PostConfigAsync helpers.
 * ConfigureAsync first checks that the device reports the same configuration version as the stored
 * device data, then sets and saves the configuration.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.SerialIf;
using static DRAVANOR.FixedStringHelpers;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    internal sealed class SetupExecuteConfigureStepViewModel : StepNavigationActionGroupStepViewModel
    {
        private readonly SetupViewModel Setup;
        public SetupExecuteConfigureStepViewModel(SetupViewModel setup)
            : base("Configure".ToFixedString())
        {
            Setup = setup;
        }

        public override bool WaitNext => false;

        /// <summary>
        /// The step counts as valid only when the loaded setup holds a configuration.
        /// </summary>
        protected override bool IsValid => Setup.Setup.HasConfiguration;

        protected override async Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token)
        {
            return await Setup.Control.TaskHandler.Execute<StepNavigationStepResult>(async (device, token) =>
            {
                // A failure in the pre-configuration helper ends the step before the write action
                // is added.
                if ((await SetupViewModelHelpers.PreConfigAsync(Setup, actionGroup)).IsError)
                {
                    return StepNavigationStepResult.Error;
                }

                IAction configAction = actionGroup.AddAction("Write Configuration".ToFixedString());
                // Disposing the action at the end of the block finishes it; on error the message
                // is set first and the step returns Error.
                using (configAction)
                {
                    Result<IString> res = await ConfigureAsync(device);
                    if (res.IsError)
                    {
                        configAction.SetError(res.Error);
                        return StepNavigationStepResult.Error;
                    }
                }

                if ((await SetupViewModelHelpers.PostConfigAsync(Setup, actionGroup)).IsError)
                {
                    return StepNavigationStepResult.Error;
                }

                // After a successful post-configuration step, the step waits 2000 ms before
                // reporting Ok.
                await Task.Delay(2000);

                return StepNavigationStepResult.Ok;
            }, token);
        }

        /// <summary>
        /// The expected values come from Setup.Control.Data, not from the device, and each device
        /// call's error is turned into a message by Errors.GetErrorMessage.
        /// </summary>
        private async Task<Result<IString>> ConfigureAsync(MobileSens device)
        {
            Header configVersion = Setup.Control.Data.Get<DeviceVersionFeature>().ConfigVersion;
            Configuration config = Setup.Control.Data.Get<ConfigFeature>().Configuration;

            Result<Header, SerialIfError> versionResult = await device.ApplProto!.GetConfigVersionAsync();
            if (versionResult.IsError)
            {
                return Result<IString>.FromError(Errors.GetErrorMessage(versionResult));
            }

            // A device whose configuration version differs from the stored one is refused before
            // any configuration is sent.
            if (versionResult.Value.Equals(configVersion) is false)
            {
                return "Invalid ConfigVersion".ToFixedResult();
            }

            // The configuration is set first and then saved; the save runs only when the set
            // succeeded.
            Result<SerialIfError> setResult = await device.ApplProto!.ConfigSetAsync(config);
            if (setResult.IsError)
            {
                return Result<IString>.FromError(Errors.GetErrorMessage(setResult));
            }

            setResult = await device.ApplProto!.ConfigSaveAsync();
            if (setResult.IsError)
            {
                return Result<IString>.FromError(Errors.GetErrorMessage(setResult));
            }

            return Result<IString>.Ok;
        }
    }
}
