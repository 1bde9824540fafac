namespace DRAVANOR.SerialIf;

/// <summary>
/// Marker for the events a device raises through <see cref="ISerialIfDeviceEventProvider"/>.
/// </summary>
public interface ISerialIfDeviceEvent
{
}
