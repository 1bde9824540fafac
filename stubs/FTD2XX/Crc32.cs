// Stand-in part: the CRC unit of the emulated MobileSens device firmware (behind the FTDI D2XX stand-in).
// Table-driven reflected CRC-32, polynomial 0xEDB88320, initial value and final xor 0xFFFFFFFF
// ("123456789" gives 0xCBF43926), as DESIGN.md settles for the SerialIf frames.
namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    internal static class Crc32
    {
        private static readonly uint[] Table = CreateTable(0xEDB88320);

        private static uint[] CreateTable(uint poly)
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? (c >> 1) ^ poly : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        public static uint Calculate(ReadOnlySpan<byte> data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
