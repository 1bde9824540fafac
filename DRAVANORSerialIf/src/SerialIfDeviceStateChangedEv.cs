namespace DRAVANOR.SerialIf;

/// <summary>
/// Raised when the link or mode state of a device changes.
/// </summary>
public record SerialIfDeviceStateChangedEv(DeviceStateEvent Event) : ISerialIfDeviceEvent;
