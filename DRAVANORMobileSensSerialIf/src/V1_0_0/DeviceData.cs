namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

/// <summary>
/// Contains the immutable configuration of the MobileSens device.
/// </summary>
/// <param name="DeviceFlags">Not used.</param>
/// <param name="SerialNumber">Not used.</param>
/// <param name="TrackingNumber">Not used.</param>
/// <param name="ProductionDate">Not used.</param>
/// <param name="ProductionVersion">Not used.</param>
/// <param name="ArtNoProd">Not used.</param>
/// <param name="ArtNoAss">Not used.</param>
/// <param name="ChargeNo">Not used.</param>
/// <remarks>This type is based on the specification of the Data: Basic Device Data Factory (DDF) on document NI5912446763-3</remarks>
public record DeviceDataFactory(uint DeviceFlags, string SerialNumber, string TrackingNumber, DateOnly ProductionDate, VersionExt ProductionVersion, string ArtNoProd, string ArtNoAss, string ChargeNo)
{
    /// <summary>
    /// Every flag bit set, which equals uint.MaxValue.
    /// </summary>
    public const uint DefaultFlags = 0xFF_FF_FF_FF;

    /// <summary>
    /// All three default headers share the same magic number, so only the version tells the layouts
    /// apart.
    /// </summary>
    public static readonly Header DefaultVHeader_1_0_1 = new(MagicNumber.FromString("DDFA"), new Version(Major: 1, Minor: 0, Patch: 1));
    public static readonly Header DefaultVHeader_1_1_0 = new(MagicNumber.FromString("DDFA"), new Version(Major: 1, Minor: 1, Patch: 0));
    public static readonly Header DefaultVHeader_2_0_0 = new(MagicNumber.FromString("DDFA"), new Version(Major: 2, Minor: 0, Patch: 0));
}

/// <summary>
/// Encapsulates information about the size and validity of a device data structure.
/// </summary>
/// <param name="Header">The header of the device data structure.</param>
/// <param name="Size">The active data area of the device data structure in bytes.</param>
/// The byte array is created within a *convert* function on one side.
/// The size must be correct here, but not all bytes from the array need to be filled!
/// The byte array is handled by transfer functions via an out or in parameter.
/// The function reads/writes the correct size.
public record DeviceDataHeader(Header Header, ushort Size)
{
    /// <summary>
    /// Fixed serialized length of the header, not derived from the fields. It has to be kept in
    /// step by hand if the width of Header or Size changes.
    /// </summary>
    public const uint ByteCount = 10;
}
