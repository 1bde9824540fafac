/*
 * Value-group sector for factory data. Its only addition is the FactoryDataInfo type code that
 * DeviceInfoSectorFactory dispatches on when reading.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class FactoryDataInfoSector
        : DRAVANOR.Device.Sectors.Group.ValueGroupSector
    {
        public FactoryDataInfoSector(DRAVANOR.Device.Sectors.Group.ValueGroupDescrSector descr, DRAVANOR.Device.Sectors.Group.ValueGroupSector[] subs) : base(descr, subs)
        {
        }

        public override byte Type => (byte)DeviceInfoSectorTypes.FactoryDataInfo;
    }
}
