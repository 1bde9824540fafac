using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Provider for serial interface devices events.
    /// </summary>
    public interface ISerialIfDeviceProvider : ISerialIfDeviceEventProvider
    {
        /// <summary>
        /// The device is available, 
        /// hence not null.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Device))]
        bool HasDevice { [MemberNotNullWhen(true, nameof(Device))] get; }

        /// <summary>
        /// Only promised to be set while HasDevice is true.
        /// </summary>
        SerialIfDevice Device { get; }
    }
}
