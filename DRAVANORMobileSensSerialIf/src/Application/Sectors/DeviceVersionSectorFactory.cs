/*
 * Serializes DeviceVersionSector as three VersionExt values followed by three Header values. The
 * factory's read and write delegates handle them in the same order.
 */
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class DeviceVersionSectorFactory
    {
        public static readonly DRAVANOR.Device.Sectors.DataSectorFactory<DeviceVersionSector> DeviceVersionFactory
         = new DRAVANOR.Device.Sectors.DataSectorFactory<DeviceVersionSector>((byte)DeviceVersionSectorTypes.DeviceVersion
                , ReadDeviceVersion
                , Write);

        private static DeviceVersionSector ReadDeviceVersion(this BinaryReader reader, DRAVANOR.Device.Sectors.SectorHeader header)
        {
            // C# evaluates arguments left to right. The first three reads therefore fill protocol,
            // service and application, and the last three fill config, record and log.
            return new DeviceVersionSector(reader.ReadVersionExt()
                , reader.ReadVersionExt()
                , reader.ReadVersionExt()
                , reader.ReadHeader()
                , reader.ReadHeader()
                , reader.ReadHeader()
                );            
        }

        /// <summary>
        /// Must stay in step with ReadDeviceVersion.
        /// </summary>
        private static void Write(this BinaryWriter writer, DeviceVersionSector sector)
        {
            writer.Write(sector.ProtoVersion);
            writer.Write(sector.ServiceVersion);
            writer.Write(sector.ApplVersion);
            writer.Write(sector.ConfigVersion);
            writer.Write(sector.RecordVersion);
            writer.Write(sector.LogVersion);
        }
    }
}
