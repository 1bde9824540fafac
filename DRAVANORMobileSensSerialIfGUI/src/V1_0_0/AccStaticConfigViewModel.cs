using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Used to control the static config for a Accelerometer sensor
    /// </summary>
    public abstract class AccStaticConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Inner model representation of this config.
        /// </summary>
        public abstract AccStaticConfig? Model { get; set; }
    }
}
