namespace DRAVANOR.Cryptography;

/// <summary>
/// Table-driven reflected CRC-32 with initial value and final xor 0xFFFFFFFF.
/// With the polynomial 0xEDB88320 it is the standard CRC-32 ("123456789" gives 0xCBF43926).
/// </summary>
public class CRC32
{
    private readonly uint[] _table = new uint[256];

    /// <param name="polynomial">The reflected polynomial, e.g. 0xEDB88320.</param>
    public CRC32(uint polynomial)
    {
        for (uint i = 0; i < 256; i++)
        {
            uint crc = i;
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ polynomial : crc >> 1;
            }
            _table[i] = crc;
        }
    }

    /// <summary>
    /// CRC of all bytes of <paramref name="data"/>.
    /// </summary>
    public uint CalculateCRC(Span<byte> data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc = (crc >> 8) ^ _table[(crc ^ b) & 0xFF];
        }
        return crc ^ 0xFFFFFFFF;
    }
}
