/*
 * Turns user and factory device data records into name/value groups. Each field is paired with a
 * readable label, in a fixed order.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

public static class DeviceDataNVGroupHelper
{
  public static NameValueGroup ToNameValueGroup(this DeviceDataUser data) => NameValueHelper.CreateGroup("Configuration",
    [
      NameValueHelper.ToNVItem(data.Customer, "Customer"),
      NameValueHelper.ToNVItem(data.DeviceDescription, "Device Description"),
      NameValueHelper.ToNVItem(data.DeviceNumber, "Device Number"),
      NameValueHelper.ToNVItem(data.InstallDate, "Install Date"),
      NameValueHelper.ToNVItem(data.CustomText, "Custom Text")
    ]);

  /// <summary>
  /// The factory group uses the same "Configuration" title as the user group, so the title alone
  /// does not tell the two apart.
  /// </summary>
  public static NameValueGroup ToNameValueGroup(this DeviceDataFactory data) => NameValueHelper.CreateGroup("Configuration",
  [
    NameValueHelper.ToNVItem(data.SerialNumber, "Serial Number"),
      NameValueHelper.ToNVItem(data.TrackingNumber, "Tracking Number"),
      NameValueHelper.ToNVItem(data.ProductionDate, "Production Date"),
      NameValueHelper.ToNVItem(data.ProductionVersion, "Production Version")
  ]);
}
