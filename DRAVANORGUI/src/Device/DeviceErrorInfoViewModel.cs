using DRAVANOR.Device;

namespace DRAVANOR.GUI.Device
{
    /// <summary>
    /// Read-only view model of the state of the device's error log.
    /// </summary>
    public class DeviceErrorInfoViewModel : ViewModelBase<DeviceErrorInfo>
    {
        public DeviceErrorInfoViewModel(DeviceErrorInfo model) : base(model) { }

        /// <summary>
        /// Number of errors in the current list.
        /// </summary>
        public ushort Count => Model.Count;

        /// <summary>
        /// Number of errors in the whole log.
        /// </summary>
        public ushort AllCount => Model.AllCount;
    }
}
