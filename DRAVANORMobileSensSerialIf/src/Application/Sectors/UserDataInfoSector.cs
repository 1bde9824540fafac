/*
 * Value-group sector for user data. Its only addition is the UserDataInfo type code that
 * DeviceInfoSectorFactory dispatches on when reading.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class UserDataInfoSector
        : DRAVANOR.Device.Sectors.Group.ValueGroupSector
    {
        public UserDataInfoSector(DRAVANOR.Device.Sectors.Group.ValueGroupDescrSector descr, DRAVANOR.Device.Sectors.Group.ValueGroupSector[] subs) : base(descr, subs)
        {
        }

        public override byte Type => (byte)DeviceInfoSectorTypes.UserDataInfo;
    }
}
