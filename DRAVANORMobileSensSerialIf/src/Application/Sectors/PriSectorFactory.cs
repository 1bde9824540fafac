/*
 * Binds sector type 0xC1 to the binary layout of PriInfoSector. The layout is two Y2K timestamps,
 * PC time first and then device time, followed by reviser and comment as UTF-8 structs. Reader and
 * writer use the same field order, so a change to either must be mirrored in the other, or
 * existing files will be misread.
 */
using DRAVANOR.Device.Sectors;
using System;
using System.IO;
using DRAVANOR.Device;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public static class PriSectorFactory
    {
        /// <summary>
        /// The first delegate deserialises a sector from a reader positioned after its header. The
        /// second writes only the body fields.
        /// </summary>
        public static readonly DataSectorFactory<PriInfoSector> PriInfoFactory =
        new(0xC1,
            (BinaryReader reader, SectorHeader header) =>
            {
                return ReadRecordInfoSector(reader, header);
            },
            (BinaryWriter writer, PriInfoSector sector) =>
            {
                Write(writer, sector);
            }
        );

        private static PriInfoSector ReadRecordInfoSector(this BinaryReader reader, SectorHeader header)
        {
            DateTime pcTime = Y2KTimeTools.ReadFromY2KTimestamp(reader);
            DateTime deviceTime = Y2KTimeTools.ReadFromY2KTimestamp(reader);
            string reviser = reader.ReadUTF8StructAsString();
            string comment = reader.ReadUTF8StructAsString();

            return new PriInfoSector(pcTime,deviceTime, reviser, comment);
        }

        private static void Write(this BinaryWriter writer, PriInfoSector sector)
        {
            Y2KTimeTools.WriteAsY2KTimestamp(writer, sector.PCTime);
            Y2KTimeTools.WriteAsY2KTimestamp(writer, sector.DeviceTime);
            writer.WriteAsUTF8Struct(sector.Reviser);
            writer.WriteAsUTF8Struct(sector.Comment);
        }
    }
}
