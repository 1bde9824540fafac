/*
 * Two group levels for long-term log data: LTLSector holds one LTLEntrySector per record index.
 * Each entry holds the value tables for that record across all logs, as built by LTLConverter.
 */
using DRAVANOR.Device.Sectors;
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class LTLSector
        : DRAVANOR.Device.Sectors.GroupSector<LTLEntrySector>
    {
        public LTLSector(LTLEntrySector[] sectors) : base(sectors) { }

        public override byte Type => (byte)SelronexLogAnlSectorTypes.LTL;
        public override ushort Version => 1;

    }

    public class LTLEntrySector
        : DRAVANOR.Device.Sectors.GroupSector<Device.Sectors.Group.ValueTableSector>
    {
        public LTLEntrySector(Device.Sectors.Group.ValueTableSector[] sectors) : base(sectors) { }

        public override byte Type => (byte)SelronexLogAnlSectorTypes.LTLEnty;
        public override ushort Version => 1;

    }

}
