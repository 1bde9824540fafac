using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Writes the setup's application image before the configuration is written; skipped when the
    /// setup carries no image.
    /// </summary>
    internal sealed class SetupExecutePreUpdateStepViewModel : StepNavigationActionGroupStepViewModel
    {
        private readonly SetupViewModel Setup;

        public SetupExecutePreUpdateStepViewModel(SetupViewModel setup)
            : base("Update Firmware".ToFixedString())
        {
            Setup = setup;
        }

        public override bool WaitNext => false;

        protected override bool IsValid => Setup.Setup.HasImage;

        protected override async Task<StepNavigationStepResult> ExecuteAsync(IActionGroup actionGroup, CancellationToken? token)
        {
            UpdaterImage image = Setup.Setup.ApplicationImage!;
            return await Setup.Control.TaskHandler.Execute<StepNavigationStepResult>(async (device, token) =>
            {
                await UpdateHelper.WriteFirmwareAsync(device, image, true, actionGroup);
                // A completed update restarts the device into service mode; any failure leaves
                // it elsewhere.
                return device.IsService ? StepNavigationStepResult.Ok : StepNavigationStepResult.Error;
            }, token);
        }
    }
}
