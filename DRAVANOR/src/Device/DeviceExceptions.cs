namespace DRAVANOR.Device
{
    /// <summary>
    /// The device was closed (or is not open) when a job needed it.
    /// </summary>
    public class DeviceClosedException : Exception
    {
        public DeviceClosedException() : base("Device closed") { }
    }

    /// <summary>
    /// The device is not in the mode a job needs.
    /// </summary>
    public class InvalidModeException : Exception
    {
        public InvalidModeException() : base("Invalid device mode") { }
    }
}
