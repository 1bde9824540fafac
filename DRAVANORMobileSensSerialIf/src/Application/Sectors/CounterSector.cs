/*
 * Carries one titled set of named 32-bit counters, plus the data type, unit and byte size that
 * describe them. CounterSectorFactory serializes these fields in constructor order.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// counter sector.
    /// </summary>
    public class CounterSector
        : DataSector
    {
        public CounterSector(string title, BaseType dataType, BaseUnits unit, byte dataSize, (string title, uint value)[] counters)
        {
            Title = title;
            DataType = dataType;
            Unit = unit;
            DataSize = dataSize;
            Counters = counters;
        }

        public string Title { get; }
        public BaseType DataType { get; }
        public BaseUnits Unit { get; }
        public byte DataSize { get; }
        /// <summary>
        /// Pair order is kept when written. An empty array writes the leading fields with no pairs
        /// after them.
        /// </summary>
        public (string title, uint value)[] Counters { get; }

        public override byte Type => (byte)CounterSectorType.Counter;
        public override ushort Version => 1;

    }
}
