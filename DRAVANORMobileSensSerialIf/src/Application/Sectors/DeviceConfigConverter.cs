/*
 * Builds and reads the configuration file layout. Create adds a device info sector and then a
 * device data sector that carries only the version and configuration. Parse finds the first type
 * 0x30 sector, requires its configuration block, and fills the control data from the export
 * version and the raw configuration bytes.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    using System;
    using System.Linq;
    using Device;
    using Device.Sectors;
    using Features;
    using V1_0_0;

    public static class DeviceConfigConverter
    {
        public static void Create(SectorCollection coll, IControlData data, SectorCollectionOptions options)
        {
            coll.Add(ToDeviceInfoSector(data, options));
            coll.Add(ToDeviceDataSector(data, options));

        }

        public static void Parse(SectorCollection sectors, IControlData data)
        {
            // First throws when no sector has type 0x30, and the cast fails if that sector is not
            // a DeviceDataSector.
            DeviceDataSector dataSector = (DeviceDataSector)sectors.First(s => s.Type == 0x30);
            if(dataSector.Configuration == null)
            { throw new ArgumentException("Missing config sector"); }

            DeviceExportHelpers.FillConfigControl(
                new DeviceConfigData(DeviceVersionConverter.ToExportVersion(dataSector.DeviceVersion), dataSector.Configuration.Data),
                data);
        }

        private static DeviceInfoSector ToDeviceInfoSector(this IControlData data, SectorCollectionOptions options)
        { return data.ToConfigDeviceInfoSector(); }

        private static DeviceDataSector ToDeviceDataSector(this IControlData data, SectorCollectionOptions options)
        { return data.ToConfigDeviceDataSector(options); }
    }
}
