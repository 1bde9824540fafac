using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interface that provides a <see cref="MobileSensViewModel"/>
    /// </summary>
    public interface IMobileSensViewModelProvider : IMobileSensDeviceEventProvider, IDeviceTaskHandlerProvider, ICanExecuteChangedSource
    {
        /// <summary>
        /// The MobileSens device view model
        /// </summary>
        MobileSensViewModel DeviceVM { get; }
    }
}
