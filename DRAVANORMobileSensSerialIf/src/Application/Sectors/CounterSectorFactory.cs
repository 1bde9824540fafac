/*
 * Reads and writes counter sectors and registers a raw-bytes factory for the unparsed counter
 * area. ReadCounterSector mirrors Write field for field: title, data type, unit, size byte, then
 * name/value pairs. No pair count is written, so reading relies on szData() to stop.
 */
using DRAVANOR.Device.Sectors;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// counter sector factory.
    /// </summary>
    public static class CounterSectorFactory
    {
        /// <summary>
        /// Keyed by the Counter type code, which CounterSector.Type also returns.
        /// </summary>
        public static DataSectorFactory<CounterSector> CounterFactory = new DataSectorFactory<CounterSector>((byte)CounterSectorType.Counter
                                , ReadCounterSector
                                , Write);



        private static CounterSector ReadCounterSector(this BinaryReader reader, SectorHeader header)
        {
            var title = reader.ReadUTF8StructAsString();
            var ddt = reader.ReadBaseType();
            var unit = reader.ReadBaseUnit();
            var dataSize = reader.ReadByte();
            var counters = new List<(string, uint)>();
            // Every value takes four bytes whatever DataSize says. For the "Time" sector, four
            // name/value pairs follow the size byte.
            while (reader.szData() > 0)
            {
                var key = reader.ReadUTF8StructAsString();
                var count = reader.ReadUInt32();
                counters.Add((key, count));
            }
            return new CounterSector(title, ddt, unit, dataSize, counters.ToArray());
        }

        private static void Write(this BinaryWriter writer, CounterSector sector)
        {
            writer.WriteAsUTF8Struct(sector.Title);
            writer.Write(sector.DataType);
            writer.Write(sector.Unit);
            writer.Write(sector.DataSize);
            foreach (var i in sector.Counters)
            {
                writer.WriteAsUTF8Struct(i.title);
                writer.Write(i.value);
            }
        }

        /// <summary>
        /// The type code must match CounterRawSector.Type for its bytes to round-trip.
        /// </summary>
        public static readonly DataSectorFactory<CounterRawSector> CounterRawFactory = new BinSectorFactor<CounterRawSector>((byte)CounterSectorType.CounterRaw);

    }
}
