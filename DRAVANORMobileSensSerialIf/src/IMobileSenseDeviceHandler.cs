namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The state of a MobileSens device as its holders show it.
    /// </summary>
    public interface IMobileSenseDeviceHandler
    {
        bool IsOpen { get; }
        bool IsConnected { get; }
        bool IsService { get; }
        bool IsUpdater { get; }
        uint MaxPayloadSize { get; }
        IString Title { get; }
        Device.IBrand Brand { get; }
    }
}
