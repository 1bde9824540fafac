/*
 * Holds a device's version set: three VersionExt values for protocol, service and application, and
 * three Header values for config, record and log. It is tagged with the DeviceVersion type and
 * version 1. DeviceVersionSectorFactory reads and writes its six fields in constructor order.
 */
using DRAVANOR.Device.Sectors;
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class DeviceVersionSector
        : DRAVANOR.Device.Sectors.DataSector
    {

        /// <summary>
        /// Parameter order is the wire order, and reordering it breaks ReadDeviceVersion.
        /// </summary>
        public DeviceVersionSector(VersionExt protoVersion
            , VersionExt serviceVersion
            , VersionExt applVersion
            , Header configVersion
            , Header recordVersion
            , Header logVersion)
        {
            ProtoVersion = protoVersion;
            ServiceVersion = serviceVersion;
            ApplVersion = applVersion;
            ConfigVersion = configVersion;
            RecordVersion = recordVersion;
            LogVersion = logVersion;
        }

        public override byte Type => (byte)DeviceVersionSectorTypes.DeviceVersion;
        public override ushort Version => 1;

        public VersionExt ProtoVersion { get; }
        public VersionExt ServiceVersion { get; }
        public VersionExt ApplVersion { get; }
        public Header ConfigVersion { get; }
        public Header RecordVersion { get; }
        public Header LogVersion { get; }
    }
}
