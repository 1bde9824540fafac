/*
 * Drives the export dialog. While it is open, the cyclic base repeatedly calls
 * TimerTickLockedAsync, which keeps the PC and device times in PriInfo current. OK ends that cycle
 * and exports the device data with the entered PriInfo and the stored sector options. The device
 * time is only read in service mode, and a failed read reports the error and closes the dialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using DRAVANOR.GUI;
using DRAVANOR.Device;
using DRAVANOR.SerialIf;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.MobileSens.SerialIf.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A ViewModel for the DeviceExporterDialog
    /// </summary>
    public class DeviceExporterDialogViewModel : DeviceCtrlAsyncCyclicalDialogViewModel
    {
        private readonly Device.Sectors.SectorCollectionOptions? Options;
        /// <summary>
        /// 500 is handed to the cyclic base. The sector options are kept only to pass them to the
        /// export on OK.
        /// </summary>
        public DeviceExporterDialogViewModel(IMobileSensViewModelProvider deviceVMProvider, Device.Sectors.SectorCollectionOptions? options) : base(deviceVMProvider, 500)
        {
            Options = options;
            PriInfo = new PriInfoViewModel();
        }
        public PriInfoViewModel PriInfo { get; }

        protected override async Task OnLoadedAsync()
        {
            // Reads the time once before the base load runs.
            await UpdateTime();
            await base.OnLoadedAsync();
        }
        protected override Task TimerTickLockedAsync()
        {
            return UpdateTime();
        }
        private Task UpdateTime()
        {
            // Outside service mode the returned task faults with InvalidModeException and the
            // device is not queried.
            if (!IsService)
            {
                return Task.FromException(new InvalidModeException());
            }
            return DeviceApplTasks.GetDeviceDateTime(TaskHandler, res => {
                res.Match(val => {
                    // The PC time is taken when the device answer arrives, so both times are
                    // recorded together.
                    PriInfo.UpdateTime(DateTime.Now, val.ToDateTime());
                }, err => {
                    MessageService.Current.Send($"Failed to Get Device Date Time ({Errors.GetErrorMessage(err)})".ToFixedString());
                    Close();
                });
            });
        }

        #region DlgViewModelAsyncCyclical
        protected override async Task OnOkAsync()
        {
            // The cycle is ended first so no time read runs alongside the export. The base OK runs
            // whether or not the export happened.
            await EndTimerAsync();
            if (IsValid)
            {
                await DeviceExporter.ExportDeviceDataAsync(TaskHandler, PriInfo.GetPriInfo(), Options);
            }
            await base.OnOkAsync();
        }
        protected override async Task OnClosedAsync()
        {
            await EndTimerAsync();
            await base.OnClosedAsync();
        }
        #endregion DlgViewModelAsyncCyclical

        public static void ShowDialog(IMobileSensViewModelProvider deviceVMProvider, Device.Sectors.SectorCollectionOptions? options)
        {
            // The view model is disposed once the modal dialog returns.
            using (DeviceExporterDialogViewModel vm = new DeviceExporterDialogViewModel(deviceVMProvider, options))
            {
                Window dialog = new DeviceExporterDialog(vm);
                dialog.ShowDialog();
            }
        }
    }
}
