/*
 * First execution step, which gathers device data and checks it against the setup. It reads the
 * device's version data, then applies the setup's optional minimum version, maximum version and
 * serial number checks. It then runs the quick record erase. Each check is its own action, and a
 * failure ends the step with Error, so later checks and the erase don't run. All work runs inside
 * the control's TaskHandler, which supplies the device.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.SerialIf;
using static DRAVANOR.FixedStringHelpers;


namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    internal sealed class SetupExecutePrepareStepViewModel : StepNavigationActionGroupStepViewModel
    {
        private readonly SetupViewModel Setup;
        public SetupExecutePrepareStepViewModel(SetupViewModel setup) : base("Gather Device Data".ToFixedString())
        {
            Setup = setup;
        }

        public override bool WaitNext => false;

        protected override async Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token)
        {
            return await Setup.Control.TaskHandler.Execute<StepNavigationStepResult>(async (device, token) =>
            {
                // The version query reports progress through this count action; a failed query
                // returns Error without setting a message here.
                ICountAction deviceVersionsAction = actionGroup.AddCountAction("Get Device Versions".ToFixedString());
                using (deviceVersionsAction)
                {
                    Result<DeviceExportVersion, SerialIfError> versionResult = await DeviceExportHelpers.GetDeviceExportVersionAsync(device, deviceVersionsAction);
                    if (versionResult.IsError)
                    {
                        return StepNavigationStepResult.Error;
                    }
                    // The versions are stored on the SetupViewModel before the checks, so later
                    // steps can read them even though this step may still fail.
                    Setup.SetDeviceVersions(versionResult.Value);

                    if (Setup.Setup.HasVersionMin)
                    {
                        using (IAction setVersionMinComp = actionGroup.AddAction("Check MinVersion".ToFixedString()))
                        {
                            // A positive CompareTo means the setup's minimum is greater than the
                            // device's application version, so the device is too old; an equal
                            // version passes.
                            if (0 < Setup.Setup.VersionMin.CompareTo(Setup.DeviceVersions.ApplVersion.Version))
                            {
                                setVersionMinComp.SetError($"ApplVersion {Setup.DeviceVersions.ApplVersion.Version} is older than MinVersion {Setup.Setup.VersionMin}".ToFixedString());
                                return StepNavigationStepResult.Error;
                            }
                        }
                    }

                    if (Setup.Setup.HasVersionMax)
                    {
                        using (IAction setVersionMaxComp = actionGroup.AddAction("Check MaxVersion".ToFixedString()))
                        {
                            // A negative CompareTo means the setup's maximum is below the device's
                            // application version, so the device is too new; an equal version
                            // passes.
                            if (0 > Setup.Setup.VersionMax.CompareTo(Setup.DeviceVersions.ApplVersion.Version))
                            {
                                setVersionMaxComp.SetError($"ApplVersion {Setup.DeviceVersions.ApplVersion.Version} is newer than MaxVersion {Setup.Setup.VersionMax}".ToFixedString());
                                return StepNavigationStepResult.Error;
                            }
                        }
                    }

                    if (Setup.Setup.HasSerialNumber)
                    {
                        using (IAction serialComp = actionGroup.AddAction("Check Serial".ToFixedString()))
                        {
                            // The check runs only when the setup carries a serial number; any
                            // difference fails, and the message shows the device's serial.
                            if (device.SerialNumber != Setup.Setup.SerialNumber)
                            {
                                serialComp.SetError(("Setup is not for this Serial Number \"" + device.SerialNumber + "\"").ToFixedString());
                                return StepNavigationStepResult.Error;
                            }
                        }
                    }

                    // The erase needs the application protocol; without it the step waits 2000 ms
                    // and returns Error without an action message.
                    if (device.ApplProto is not null)
                    {
                        // The helper gets the open and service states and the action group, with
                        // null as its last argument.
                        if ((await RecordDeleteHelpers.RecordQuickEraseIncActionAsync(device.ApplProto, device.IsOpen, device.IsService, actionGroup, null)).IsError)
                        {
                            return StepNavigationStepResult.Error;
                        }

                        // After a successful erase the step waits 2000 ms before reporting Ok.
                        await Task.Delay(2000);

                        return StepNavigationStepResult.Ok;
                    }
                    else
                    {
                        await Task.Delay(2000);
                        return StepNavigationStepResult.Error;
                    }

                }
            }, token);
        }
    }
}
