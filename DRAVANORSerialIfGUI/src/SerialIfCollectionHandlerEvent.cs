namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// Record, which contains all relevant information to represent a <see cref="SerialIfCollectionHandler"/> event.
    /// </summary>
    /// <param name="connected">Indicating, if the device is connected or not.</param>
    public record SerialIfCollectionHandlerEvent(bool connected) : ISerialIfDeviceEvent;
}
