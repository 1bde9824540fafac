using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// A serial port device view model capable view model.
    /// Allows to use the view model and act on changes.
    /// </summary>
    public interface ISerialIfDeviceViewModelProvider : ISerialIfDeviceProvider, ISerialIfDeviceEventProvider
    {
        /// <summary>
        /// If the capable has the device view model then it is returned.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DeviceVM))]
        SerialIfDeviceViewModel DeviceVM { get; }
    }
}
