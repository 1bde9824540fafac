/*
 * Converts configuration data between IControlData and a sector collection for the MobileSens
 * brand, handing both directions to DeviceConfigConverter. Create looks up the file factory for
 * the data's brand and its CONFIG file description, builds an empty collection from them, then
 * fills it with the info and data sectors.
 */
using System;
using System.IO;
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class ConfigSectorConverter
      : ISectorConverter
    {
        public IBrand Brand => MobileSens.DeviceBrand;
        public SectorFileType Type => SectorFileType.CONFIG;

        public void Parse(SectorCollection sectors, IControlData data)
        { DeviceConfigConverter.Parse(sectors, data); }

        public SectorCollection Create(IControlData data, SectorCollectionOptions? options)
        {
            SectorFileFactory fileFactory = SectorFactoryProvider.Instance.GetFileFactory(data.Brand);
            SectorFileDescription? descr =
                fileFactory.SectorFileDescriptionGet(SectorFileType.CONFIG);
            // A factory with no CONFIG description cannot produce a collection, so Create throws
            // before building anything.
            if (descr == null)
            { throw new ArgumentException("Failed to get sector File Description"); }

            SectorCollection coll = new SectorCollection(fileFactory, descr, options?.Post);
            Create(coll, data, options);
            return coll;
        }

        public static void Create(SectorCollection coll, IControlData data, SectorCollectionOptions options)
        { DeviceConfigConverter.Create(coll, data, options); }
    }
}
