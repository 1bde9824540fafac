/*
 * Builds the readable device info sector (type 0x40) from control data as a list of name-value
 * group sectors. There are three layouts. The full layout holds configuration and firmware info,
 * plus factory and user data when present. The configuration layout holds only configuration. The
 * setup layout holds configuration plus the firmware info of the setup's application image when it
 * has one. Each layout is a lazy sequence that CreateDeviceInfoSector turns into an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.Device.Sectors.Group;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// Converter class for <see cref="DeviceInfoSector"/> containing
    /// <see cref="IControlData"/> data.
    /// </summary>
    public static class DeviceInfoConverter
    {
        public static DeviceInfoSector ToPriDeviceInfoSector(this IControlData data)
        { return data.ToPriGroupSectors().CreateDeviceInfoSector(); }

        private static IEnumerable<ValueGroupSector> ToPriGroupSectors(this IControlData data)
        {
            yield return data.ToConfigInfoSector();

            DeviceInfoFeature devInfoFeat = data.Get<DeviceInfoFeature>();
            yield return devInfoFeat.ToFirmwareInfoSector();

            // Factory and user groups are skipped when the feature has no such data, so this
            // layout yields two, three or four groups.
            FactoryDataInfoSector? factoryDataInfoSector = devInfoFeat.ToFactoryDataInfoSector();
            if (factoryDataInfoSector != null)
            { yield return factoryDataInfoSector; }

            UserDataInfoSector? userDataInfoSector = devInfoFeat.ToUserDataInfoSector();
            if (userDataInfoSector != null)
            { yield return userDataInfoSector; }
        }

        public static DeviceInfoSector ToConfigDeviceInfoSector(this IControlData data)
        { return data.ToConfigGroupSectors().CreateDeviceInfoSector(); }

        private static IEnumerable<ValueGroupSector> ToConfigGroupSectors(this IControlData data)
        { yield return data.ToConfigInfoSector(); }

        public static DeviceInfoSector ToSetupDeviceInfoSector(this IControlData data)
        { return data.ToSetupGroupSectors().CreateDeviceInfoSector(); }

        private static IEnumerable<ValueGroupSector> ToSetupGroupSectors(this IControlData data)
        {
            SetupFeature setupFeature = data.Get<SetupFeature>();
            yield return data.ToConfigInfoSector();
            // Here firmware info comes from the image inside the setup package, not from the
            // device info feature; the configuration group is always yielded first.
            if(setupFeature.Setup.HasImage)
            { yield return setupFeature.Setup.ApplicationImage.Info.FirmwareInfo.ToFirmwareInfoSector(); }
        }

        /// <summary>
        /// Names the group "Device Info" and forces the lazy sequence into an array, so every
        /// feature read and conversion above runs at this point, and any exception they throw
        /// surfaces here.
        /// </summary>
        private static DeviceInfoSector CreateDeviceInfoSector(this IEnumerable<ValueGroupSector> subGroups)
        { return new DeviceInfoSector(ValueGroupSectorHelpers.CreateDescr("Device Info"), subGroups.ToArray()); }

        /// <summary>
        /// The configuration becomes a name-value group, whose description and sub-groups form the
        /// two parts of the sector.
        /// </summary>
        private static ConfigInfoSector ToConfigInfoSector(this IControlData data)
        {
            NameValueGroup group = data.Get<ConfigFeature>().Configuration.ToNameValueGroup();

            return new ConfigInfoSector(group.ToSectorDescr(), group.ToSectorSubGroups());
        }

        /// <summary>
        /// Converts <see cref="Device.IControlData"/> to <see cref="FirmwareInfoSector"/>.
        /// </summary>
        /// <param name="data">to convert to <see cref="FirmwareInfoSector"/></param>
        /// <returns>Converted <see cref="FirmwareInfoSector"/></returns>
        /// <exception cref="System.ArgumentException">Firmware info invalid.</exception>
        public static FirmwareInfoSector? ToFirmwareInfoSector(this IControlData data)
        { return data.Get<DeviceInfoFeature>().ToFirmwareInfoSector(); }

        /// <summary>
        /// Decodes the raw firmware block as zero-terminated strings; a null result throws
        /// ArgumentException instead of leaving out the group.
        /// </summary>
        private static FirmwareInfoSector ToFirmwareInfoSector(this DeviceInfoFeature feat)
        {
            Device.FirmwareInfo? fwInfo = Device.FirmwareInfoFactory.ReadFirmwareDataZeroTermStrings(feat.FirmwareInfoRaw);
            if(fwInfo == null)
            { throw new ArgumentException("Invalid Firmware Info"); }

            return fwInfo.ToFirmwareInfoSector();
        }

        /// <summary>
        /// The device-info path and the setup path both end here, so firmware info gets the same
        /// group layout either way.
        /// </summary>
        private static FirmwareInfoSector ToFirmwareInfoSector(this Device.FirmwareInfo fwInfo)
        {
            NameValueGroup group = fwInfo.ToNVGroup();
            return new FirmwareInfoSector(group.ToSectorDescr(), group.ToSectorSubGroups());
        }

        public static FactoryDataInfoSector? ToFactoryDataInfoSector(this IControlData data)
        { return data.Get<DeviceInfoFeature>().ToFactoryDataInfoSector(); }

        /// <summary>
        /// Returns null when the feature has no factory data, and the full layout then leaves out
        /// the group.
        /// </summary>
        private static FactoryDataInfoSector? ToFactoryDataInfoSector(this DeviceInfoFeature feat)
        {
            if (feat.FactoryData == null)
            { return null; }

            NameValueGroup group = feat.FactoryData.ToNameValueGroup();
            return new FactoryDataInfoSector(group.ToSectorDescr(), group.ToSectorSubGroups());
        }

        public static UserDataInfoSector? ToUserDataInfoSector(this IControlData data)
        { return data.Get<DeviceInfoFeature>().ToUserDataInfoSector(); }

        /// <summary>
        /// Returns null when the feature has no user data, and the full layout then leaves out the
        /// group.
        /// </summary>
        private static UserDataInfoSector? ToUserDataInfoSector(this DeviceInfoFeature feat)
        {
            if(feat.UserData == null)
            { return null; }

            NameValueGroup group = feat.UserData.ToNameValueGroup();
            return new UserDataInfoSector(group.ToSectorDescr(), group.ToSectorSubGroups());
        }
    }
}
