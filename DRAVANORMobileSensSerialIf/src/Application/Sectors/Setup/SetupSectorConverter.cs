using System;
using System.Linq;
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Features;
using DRAVANOR.MobileSens.SerialIf.Application.Sectors;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;

namespace DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup
{
    /// <summary>
    /// Setup files: the setup sector, the device info (configuration and the image's firmware info;
    /// left out without a configuration, which it needs) and the device data (versions, and the
    /// configuration block when the package has one).
    /// </summary>
    public class SetupSectorConverter : ISectorConverter
    {
        /// <summary>
        /// Passed on to the parsing of the firmware image when a file is read.
        /// </summary>
        public bool IgnoreErrors { get; set; }

        public IBrand Brand => MobileSens.DeviceBrand;
        public SectorFileType Type => SectorFileType.SETUP;

        public void Parse(SectorCollection sectors, IControlData data)
        {
            SetupSector setup = sectors.OfType<SetupSector>().FirstOrDefault()
                ?? throw new ArgumentException("Missing setup sector");
            DeviceDataSector dataSector = sectors.OfType<DeviceDataSector>().FirstOrDefault()
                ?? throw new ArgumentException("Missing device data sector");

            data.Replace(new SetupFeature(SetupPackage.Create(setup.Name, setup.HasConfiguration, setup.Description,
                setup.SerialNumber, setup.VersionMin, setup.VersionMax, setup.ApplicationImageData, setup.PluginData, IgnoreErrors)));
            dataSector.ParseSetupControl(data);
        }

        public SectorCollection Create(IControlData data, SectorCollectionOptions? options)
        {
            SectorFileFactory fileFactory = SectorFactoryProvider.Instance.GetFileFactory(data.Brand);
            SectorFileDescription descr = fileFactory.SectorFileDescriptionGet(SectorFileType.SETUP)
                ?? throw new ArgumentException("Failed to get sector File Description");

            SetupPackage setup = data.Get<SetupFeature>().Setup;
            SectorCollection coll = new(fileFactory, descr, options?.Post);
            coll.Add(new SetupSector(setup.Name, setup.HasConfiguration, setup.Description, setup.SerialNumber,
                setup.VersionMin, setup.VersionMax, setup.ApplicationImageData, setup.PluginData));
            if (data.TryGet<ConfigFeature>(out _))
            { coll.Add(data.ToSetupDeviceInfoSector()); }
            coll.Add(data.ToSetupDeviceDataSector(options!));
            return coll;
        }
    }
}
