using System;
using DRAVANOR.Device;

namespace DRAVANOR.GUI.Device
{
    /// <summary>
    /// Read-only view model of one entry of the device's error log.
    /// </summary>
    public class DeviceErrorViewModel : ViewModelBase<DeviceError>
    {
        public DeviceErrorViewModel(DeviceError model) : base(model) { }

        /// <summary>
        /// The time of the entry in local time (the device stores UTC).
        /// </summary>
        public DateTime Time => Model.Time.ToLocalTime();

        public string CodeHex => $"0x{Model.Code:X4}";

        public string ParamHex => $"0x{Model.Param:X4}";
    }
}
