/*
 * Value-group sector for configuration data. Its only addition to the base is the ConfigInfo type
 * code, which DeviceInfoSectorFactory dispatches on to ConfigInfoFactory.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class ConfigInfoSector
        : DRAVANOR.Device.Sectors.Group.ValueGroupSector
    {
        public ConfigInfoSector(DRAVANOR.Device.Sectors.Group.ValueGroupDescrSector descr, DRAVANOR.Device.Sectors.Group.ValueGroupSector[] subs) : base(descr, subs)
        {
        }

        public override byte Type => (byte)DeviceInfoSectorTypes.ConfigInfo;
    }
}
