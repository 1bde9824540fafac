/*
 * Converts between control data and PRI sector collections. Create looks up the file factory and
 * PRI description for the data's brand. It then fills the collection in a fixed order: the PRI
 * info sector, then record, statistic, counter and LTL sectors, then device info and device data
 * sectors. Parse delegates to DeviceDataConverter and turns an error result into an exception. The
 * helper class offers extension methods that chain control data to PriInfoFeature, then PriInfo,
 * then PriInfoSector, and back again.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using System;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class PriSectorConverter : ISectorConverter
    {
        public IBrand Brand => MobileSens.DeviceBrand;

        public SectorFileType Type => SectorFileType.PRI;

        /// <summary>
        /// Only the error side of the result is used. A successful result's value is discarded, and
        /// an error becomes an ArgumentException carrying the error text.
        /// </summary>
        public void Parse(SectorCollection sectors, IControlData data)
        {
            Result<IString> result = DeviceDataConverter.ParsePriControl(sectors, data);
            if (result.IsError)
            {
                throw new ArgumentException($"Invalid pri control ({result.Error})");
            }
        }

        public SectorCollection Create(IControlData data, SectorCollectionOptions? options)
        {
            // The factory is chosen by data.Brand, not by this converter's Brand property. If that
            // factory has no PRI description, an ArgumentException is thrown before any sector is
            // built.
            SectorFileFactory sectorFactory = SectorFactoryProvider.Instance.GetFileFactory(data.Brand);
            SectorFileDescription sectorDes = sectorFactory.SectorFileDescriptionGet(SectorFileType.PRI) ?? throw new ArgumentException($"Failed to get sector File Description");
            SectorCollection collection = new(sectorFactory, sectorDes, options?.Post);
            Create(collection, data, options);
            return collection;
        }

        /// <summary>
        /// The PRI info sector is added before all others, so it comes first in the collection.
        /// CreatePriInfoFeature later finds it by its 0xC1 type rather than by position.
        /// </summary>
        public static void Create(SectorCollection coll, IControlData data, SectorCollectionOptions options)
        {
            coll.Add(data.CreatePriInfoSector());
            RecordConverter.Create(coll, data, options);
            StatisticConverter.Create(coll, data, options);
            CounterConverter.Create(coll, data, options);
            LTLConverter.Create(coll, data, options);
            coll.Add(data.ToPriDeviceInfoSector());
            coll.Add(data.ToPriDeviceDataSector(options));
        }
    }

    public static class PriSectorConverterHelper
    {
        public static PriInfoSector CreatePriInfoSector(this IControlDataReadOnly data)
        {
            PriInfoFeature priInfo = data.Get<PriInfoFeature>();
            return priInfo.CreatePriInfoSector();
        }

        public static PriInfoSector CreatePriInfoSector(this PriInfoFeature feature)
        {
            return feature.PriInfo.CreatePriInfoSector();
        }

        public static PriInfoSector CreatePriInfoSector(this PriInfo priInfo)
        {
            return new
            (
                pcTime: priInfo.PcTime,
                deviceTime: priInfo.DeviceTime,
                reviser: priInfo.Reviser,
                comment: priInfo.Comment
            );
        }

        public static PriInfoFeature CreatePriInfoFeature(this SectorCollection sectors)
        {
            // First throws InvalidOperationException when no sector has type 0xC1. The cast throws
            // InvalidCastException if such a sector is not a PriInfoSector.
            return ((PriInfoSector)sectors.First(s => s.Type == 0xC1)).CreateFeature();
        }

        public static PriInfoFeature CreateFeature(this PriInfoSector sector)
        {
            return new(sector.CreatePriInfo());
        }

        public static PriInfo CreatePriInfo(this SectorCollection sectors)
        {
            return ((PriInfoSector)sectors.First(s => s.Type == 0xC1)).CreatePriInfo();
        }
        public static PriInfo CreatePriInfo(this PriInfoSector sector)
        {
            // Comment may be null here because PriInfoSector declares it nullable.
            return new(sector.PCTime, sector.DeviceTime, sector.Reviser, sector.Comment);
        }
    }
}
