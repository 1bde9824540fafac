/*
 * Holds raw long-term log bytes unparsed. Its type code, taken from the counter enum, is the one
 * LTLSectorFactory.LTLRaw matches.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// raw long-term log sector.
    /// </summary>
    public class LTLRawSector
        : DRAVANOR.Device.Sectors.BinSector

    {

        public LTLRawSector(byte[] data): base(data)        {
        }

        public override byte Type => (byte)CounterSectorType.LTL;
        public override ushort Version => 1;

    }
}
