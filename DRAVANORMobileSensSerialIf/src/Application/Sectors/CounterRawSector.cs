/*
 * Holds raw counter bytes unparsed, tagged with the CounterRaw type and version 1, which
 * CounterRawFactory matches when reading.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// raw counter sector.
    /// </summary>
    public class CounterRawSector
        : DRAVANOR.Device.Sectors.BinSector

    {

        public CounterRawSector(byte[] data): base(data)        {
        }

        public override byte Type => (byte)CounterSectorType.CounterRaw;
        public override ushort Version => 1;

    }
}
