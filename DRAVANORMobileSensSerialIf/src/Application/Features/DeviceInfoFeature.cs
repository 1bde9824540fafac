using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Features
{
    /// <summary>
    /// Factory and user data (null when the device has none) and the firmware info as read.
    /// </summary>
    public record DeviceInfoFeature(DeviceDataFactory? FactoryData, DeviceDataUser? UserData, byte[] FirmwareInfoRaw) : IFeature
    {
        IFeature IFeature.Clone() => this with { };
    }
}
