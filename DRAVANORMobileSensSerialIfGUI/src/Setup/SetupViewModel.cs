using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// A setup package on its way onto a device: the package read from the setup file, the
    /// device's task handler and the versions the device reported.
    /// </summary>
    public sealed class SetupViewModel : ViewModelBase
    {
        /// <summary>
        /// Task handler of the device and the control data read from the setup file.
        /// </summary>
        public IMobileSensControl Control { get; }

        public SetupPackage Setup => Control.Data.Get<SetupFeature>().Setup;

        private DeviceExportVersion? deviceVersions;

        /// <summary>
        /// Null until the prepare step has read them from the device.
        /// </summary>
        public DeviceExportVersion DeviceVersions => deviceVersions!;

        public SetupViewModel(IMobileSensControl control)
        {
            Control = control;
        }

        public void SetDeviceVersions(DeviceExportVersion versions)
        {
            SetProperty(ref deviceVersions, versions, nameof(DeviceVersions));
        }
    }
}
