/*
 * First editor step when creating a setup: reads the configuration from the device and loads it
 * into the shared setup data. The device must be in service mode. Otherwise the step records an
 * error and returns GoBack without touching the device. In service mode, the read runs through the
 * task handler. It fills the control's data, copies that into SetupData for the editor, then waits
 * one second before reporting Ok.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.MobileSens.SerialIf.GUI.Setup.Editor;
using DRAVANOR.MobileSens.SerialIf.Tasks;

using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// View Model for device configuration load step
    /// </summary>
    internal sealed class SetupCreateLoadStepViewModel : StepNavigationActionGroupStepViewModel
    {
        private readonly IMobileSensControl Control;
        private readonly SetupEditorSetupDataViewModel SetupData;

        /// <inheritdoc/>
        public override bool WaitNext => false;

        /// <summary>
        /// Create <see cref="SetupCreateLoadStepViewModel"/>.
        /// </summary>
        /// <param name="control"><see cref="MobileSenseControl"/> for device communication</param>
        /// <param name="setupData"><see cref="SetupEditorSetupDataViewModel"/></param>
        public SetupCreateLoadStepViewModel(IMobileSensControl control, SetupEditorSetupDataViewModel setupData)
            : base(FixedStringHelpers.ToFixedString("Gather Device Data"))
        {
            Control = control;
            SetupData = setupData;
        }

        /// <inheritdoc/>
        protected override Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token)
        {
            // Service mode is checked before any device access; the error goes onto the step's
            // action group.
            if ( !Control.TaskHandler.IsService )
            {
                actionGroup.SetError("Invalid Device State".ToFixedString());
                return Task.FromResult(StepNavigationStepResult.GoBack);
            }

            // The step result is whatever the local function returns through the task handler.
            return Control.TaskHandler.Execute(OnLoadControlDataAsync, token);

            async Task<StepNavigationStepResult> OnLoadControlDataAsync(MobileSens device, CancellationToken token)
            {
                // Progress and errors from the read are reported on the same actionGroup shown for
                // this step.
                Result<DeviceConfigData, IString> dataRes = await DeviceExportHelpers.ReadDeviceConfigDataAsync(device, actionGroup);
                if (dataRes.IsError)
                {
                    // abort dialog on error
                    return StepNavigationStepResult.GoBack;
                }

                // Order matters: Control.Data is filled first and then copied into SetupData,
                // which the editor reads.
                DeviceExportHelpers.FillConfigControl((DeviceConfigData)dataRes, Control.Data);
                SetupData.SetConfiguration(Control.Data);

                // Fixed one-second pause, only on the success path, before the step reports Ok.
                await Task.Delay(1000);

                return StepNavigationStepResult.Ok;
            }
        }
    }
}
