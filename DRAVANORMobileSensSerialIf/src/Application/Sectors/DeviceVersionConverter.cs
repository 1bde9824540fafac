/*
 * Maps device version data between the feature, the sector and the export form. Each method passes
 * the same six values in the same order: protocol, service, application, config, record and log
 * versions. A feature turned into a sector and back therefore hands those same six values to the
 * new feature.
 */
using DRAVANOR.MobileSens.SerialIf.Application.Features;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    internal static class DeviceVersionConverter
    {

        public static DeviceVersionSector ToDeviceVersionSector(this DRAVANOR.MobileSens.SerialIf.Application.Features.DeviceVersionFeature feat)
        {
            return new DeviceVersionSector(feat.ProtoVersion, feat.ServiceVersion, feat.ApplVersion, feat.ConfigVersion, feat.RecordVersion, feat.LogVersion);
        }

        public static DeviceExportVersion ToExportVersion(this DeviceVersionSector sector)
        {
            return new DeviceExportVersion(sector.ProtoVersion, sector.ServiceVersion, sector.ApplVersion, sector.ConfigVersion, sector.RecordVersion, sector.LogVersion);
        }

        public static DeviceVersionFeature ToFeature(this DeviceVersionSector sector)
        {
            return new DeviceVersionFeature(sector.ProtoVersion, sector.ServiceVersion, sector.ApplVersion, sector.ConfigVersion, sector.RecordVersion, sector.LogVersion);
        }
    }
}
