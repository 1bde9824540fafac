namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

/// <summary>
/// The data the user keeps on the device.
/// </summary>
public record DeviceDataUser(string Customer, string DeviceDescription, string DeviceNumber, DateOnly InstallDate, string CustomText)
{
    /// <summary>
    /// Header of the stored user data block.
    /// </summary>
    public static readonly Header DefaultVHeader = new(MagicNumber.FromString("DDUS"), new Version(Major: 1, Minor: 0, Patch: 0));
}
