/*
 * Exports the device contents into a .ms_pri file as a labelled device task. It asks for a new
 * file name, then writes the file from the device with the given pri info, action group and
 * optional sector options.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using DRAVANOR.MobileSens.SerialIf;
using DRAVANOR.MobileSens.SerialIf.Tasks;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public static class DeviceExporter
    {
        public static Task ExportDeviceDataAsync(IDeviceTaskHandler taskHandler, PriInfo priInfo, DRAVANOR.Device.Sectors.SectorCollectionOptions? options = null)
        {
            return DeviceTaskHelpers.Execute(taskHandler, "Export Device Data".ToFixedString(), async (device, token, actionGroup) => {
                // A closed device or a null file name ends the task without writing anything.
                if (!device.IsOpen)
                {
                    return;
                }
                string? fileName = await FileRequests.NewFileAsync(null, "PriFile (*.ms_pri)|*.ms_pri");
                if (fileName == null)
                {
                    return;
                }
                await DeviceExportHelpers.CreatePriFile(device, fileName, priInfo, actionGroup, options);
            });
        }
    }
}
