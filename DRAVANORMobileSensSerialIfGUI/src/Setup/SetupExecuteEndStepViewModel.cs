/*
 * Final execution step, offering a command that opens the device dialog for the device the setup
 * was run on.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using static DRAVANOR.FixedStringHelpers;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    internal sealed class SetupExecuteEndStepViewModel : StepNavigationStepViewModel
    {
        private readonly SetupViewModel Setup;

        public RelayCommand CmdEditDeviceData { get; }
        public SetupExecuteEndStepViewModel(SetupViewModel setup)
        {
            CmdEditDeviceData = new(OnEditDeviceData);
            Setup = setup;
        }

        public void OnEditDeviceData()
        {
            // Opens the device dialog with the control's task handler, null and false.
            DeviceDialogViewModel.ShowDialog(Setup.Control.TaskHandler, null, false);
        }
    }
}
