/*
 * Registers one sector file factory for the MobileSens brand with the shared
 * SectorFactoryProvider. It describes four file kinds (compressed, PRI, config and setup) and the
 * sector factories that read and write their contents. Setup creates the lazy singleton and adds
 * it to the provider only on the first call, because reading Instance sets IsValueCreated and
 * later calls then skip the Add. The private constructor registers the per-type sector factories.
 * SectorConverterGet returns a fresh converter for PRI, config and setup files and null for any
 * other type, including compressed.
 */
using DRAVANOR.Device.Sectors;
using DRAVANOR.MobileSens.SerialIf.Applicaton.Sectors.Setup;
using System;
using System.Collections.Generic;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    public class MSSectorFileFactory : SectorFileFactory
    {
        /// <summary>
        /// All four descriptions share the "MobSenA" 1.0.0 version and differ only in the suffix
        /// string. If two VersionExt keys ever compared equal, the dictionary initializer below
        /// would throw during type initialization.
        /// </summary>
        private static readonly SectorFileDescription CompressedDescription = new SectorFileDescription(new VersionExt("MobSenA", 1, 0, 0, "COMP"), SectorFileType.COMPRESSED, MobileSens.DeviceBrand);
        private static readonly SectorFileDescription PriDescription = new SectorFileDescription(new VersionExt("MobSenA", 1, 0, 0, "PRI"), SectorFileType.PRI, MobileSens.DeviceBrand);
        private static readonly SectorFileDescription ConfigDescription = new SectorFileDescription(new VersionExt("MobSenA", 1, 0, 0, "CONF"), SectorFileType.CONFIG, MobileSens.DeviceBrand);
        private static readonly SectorFileDescription SetupDescription = new SectorFileDescription(new VersionExt("MobSenA", 1, 0, 0, "STUP"), SectorFileType.SETUP, MobileSens.DeviceBrand);

        /// <summary>
        /// Maps each file version to its description. The base class reaches it only through the
        /// sectorFileVersionMap override on the next property.
        /// </summary>
        private static readonly Dictionary<VersionExt, SectorFileDescription> _sectorFileVersionMap = new()
        {
            { CompressedDescription.Version, CompressedDescription },
            { PriDescription.Version, PriDescription },
            { ConfigDescription.Version, ConfigDescription },
            { SetupDescription.Version, SetupDescription }
        };
        protected override Dictionary<VersionExt, SectorFileDescription> sectorFileVersionMap => _sectorFileVersionMap;

        /// <summary>
        /// Lazy defers construction until Instance is first read. Its default mode also lets only
        /// one thread run the constructor.
        /// </summary>
        private static readonly Lazy<MSSectorFileFactory> _instance = new(() =>
        {
            return new();
        });
        private static MSSectorFileFactory Instance
        {
            get
            {
                return _instance.Value;
            }
        }
        /// <summary>
        /// IsValueCreated is checked before Instance is touched, because reading Instance creates
        /// the value and would make every later check true.
        /// </summary>
        public static void Setup()
        {
            if (!_instance.IsValueCreated)
            {
                SectorFactoryProvider.Add(Instance);
            }
        }
        /// <summary>
        /// Private, so the Lazy field is the only way to get an instance. The list includes
        /// PriSectorFactory.PriInfoFactory, which handles the 0xC1 sectors that PriSectorConverter
        /// writes first.
        /// </summary>
        private MSSectorFileFactory()
        {
            AddRange(
                        new ISectorFactory[]
                        {
                            NonSpecificSectorFactory.NoneSpecificDataSectorFactory,
                            RecordSectorFactory.RecordFactory,
                            Device.Sectors.Group.ValueGroupSectorFactory.ValueGroupFactory,
                            StatisticSectorFactory.StatisticFactory,
                            LTLSectorFactory.LTLFactory,
                            LTLSectorFactory.LTLEntryFactory,
                            CounterSectorFactory.CounterFactory,
                            DeviceInfoSectorFactory.DeviceInfoFactory,
                            DeviceInfoSectorFactory.ConfigInfoFactory,
                            DeviceInfoSectorFactory.FirmwareInfoFactory,
                            DeviceDataSectorFactory.DeviceDataFactory,
                            DeviceVersionSectorFactory.DeviceVersionFactory,
                            SetupSectorFactory.Setup,
                            PriSectorFactory.PriInfoFactory
                        });
        }

        public override Device.Brand Brand => MobileSens.DeviceBrand;

        /// <summary>
        /// Each call builds a new converter. COMPRESSED and any unlisted type fall through to null,
        /// so callers must handle a missing converter.
        /// </summary>
        public override ISectorConverter? SectorConverterGet(SectorFileType type) => type switch
        {
            SectorFileType.PRI => new PriSectorConverter(),
            SectorFileType.CONFIG => new ConfigSectorConverter(),
            SectorFileType.SETUP => new SetupSectorConverter(),
            _ => null
        };
    }
}
