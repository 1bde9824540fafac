/*
 * Reads firmware information from the device's serial interface once the dialog has loaded and
 * exposes it for binding. OnLoadedAsync first asks for the list of firmware infos. If that fails
 * with ErrorEx, it falls back to the single-info request and wraps the result in a one-element
 * array. Any other failure leaves FirmwareInfos as it was. ShowDialog wires a new view model to a
 * new dialog and blocks until it closes.
 */
using DRAVANOR.GUI.Device;
using DRAVANOR.SerialIf;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class FirmwareInfoDialogViewModel : DRAVANOR.GUI.DlgViewModelAsync
    {
        public DRAVANOR.GUI.Device.FirmwareInfoViewModel[] FirmwareInfos
        {
            get => firmwareInfos;
            set => SetProperty(ref firmwareInfos, value);
        }

        private MobileSens mobile => mobileVM.Model;
        private readonly MobileSensViewModel mobileVM;

        public FirmwareInfoDialogViewModel(MobileSensViewModel mobileSensVM)
        {
            this.mobileVM = mobileSensVM;
        }

        private DRAVANOR.GUI.Device.FirmwareInfoViewModel[] firmwareInfos;

        protected override async Task OnLoadedAsync()
        {
            // With no device model or no serial interface nothing is requested and FirmwareInfos
            // stays null.
            if(mobile?.SerialIf != null)
            {
                var infos = await mobile.SerialIf.GetFirmwareInfosAsync();
                if(infos.IsError)
                {
                    if(infos.Error == (DRAVANOR.SerialIf.SerialIfError.ErrorEx))
                    {
                        var info = await mobile.SerialIf.GetFirmwareInfoAsync();
                        if (info.IsError)
                        {
                            return;
                        }
                        FirmwareInfos = [new(info.Value)];
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Each returned model gets its own view model, in the order the device
                    // returned them.
                    FirmwareInfos = infos.Value.Select(value => new DRAVANOR.GUI.Device.FirmwareInfoViewModel(value)).ToArray();
                }
            }
        }

        public static void ShowDialog(MobileSensViewModel mobileSensVM, Window owner)
        {
            Window win = new FirmwareInfoDialog(new FirmwareInfoDialogViewModel(mobileSensVM))
            {
                Owner = owner
            };
            win.ShowDialog();
        }
    }
}
