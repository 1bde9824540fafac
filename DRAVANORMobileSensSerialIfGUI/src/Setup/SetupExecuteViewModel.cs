using System.Threading.Tasks;

using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Sectors;
using DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Runs a setup package on a device: check versions and serial and erase the records, update
    /// the firmware (when the setup has an image), write the configuration (when it has one), then
    /// offer the device data dialog.
    /// </summary>
    public sealed class SetupExecuteViewModel : DlgViewModelAsync
    {
        public SetupViewModel Setup { get; }

        public StepNavigationViewModel Navigation { get; }

        public SetupExecuteViewModel(IMobileSensControl control)
        {
            Setup = new SetupViewModel(control);
            Navigation = new StepNavigationViewModel(
                [
                    new SetupExecutePrepareStepViewModel(Setup),
                    new SetupExecutePreUpdateStepViewModel(Setup),
                    new SetupExecuteConfigureStepViewModel(Setup),
                    new SetupExecuteEndStepViewModel(Setup),
                ],
                waitOk: true);
        }

        /// <summary>
        /// Reads the setup file and runs it on the device of <paramref name="taskHandler"/>; an
        /// unreadable file is reported and nothing runs.
        /// </summary>
        public static void ShowDialog(IDeviceTaskHandler taskHandler, string path)
        {
            MSSectorFileFactory.Setup();

            ISectorFileControl? file = ControlDataReader.ReadSetupFile(path, new SetupSectorConverter(), MobileSens.DeviceBrand, null);
            if (file is null)
            {
                MessageService.Current.Send(MessageType.Error, "Invalid Setup File".ToFixedString());
                return;
            }

            SetupExecuteViewModel vm = new SetupExecuteViewModel(new MobileSenseControl(taskHandler, file.Data));
            SetupExecuteDialog dlg = new SetupExecuteDialog(vm);
            dlg.ShowDialog();
        }

        protected override async Task OnLoadedAsync()
        {
            await Navigation.ExecuteAsync();

            Close();
        }
    }
}
