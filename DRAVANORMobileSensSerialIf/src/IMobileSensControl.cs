using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// A device control of the setup wizard: the device's job queue and the data of its brand.
    /// </summary>
    public interface IMobileSensControl : ICloneable<IMobileSensControl>
    {
        Tasks.IDeviceTaskHandler TaskHandler { get; }

        IControlData Data { get; }
    }
}
