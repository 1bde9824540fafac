/*
 * Data sector of type 0xC1, version 1, that carries a PRI file's PC time, device time, reviser and
 * optional comment. PriSectorFactory serialises it, and PriSectorConverterHelper maps it to and
 * from PriInfo.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class PriInfoSector : DataSector
    {
        public override byte Type => 0xC1;

        public override ushort Version => 1;

        public DateTime PCTime { get; }
        public DateTime DeviceTime { get; }
        public string Reviser { get; }
        public string? Comment { get; }

        public PriInfoSector(DateTime pcTime, DateTime deviceTime, string reviser, string comment)
        {
            PCTime = pcTime;
            DeviceTime = deviceTime;
            Reviser = reviser;
            Comment = comment;
        }
    }
}
