namespace DRAVANOR.Cryptography;

/// <summary>
/// Encodes a challenge by XOR with a key; the key repeats when the challenge is longer.
/// </summary>
public class XoRStreamEncoder
{
    private readonly byte[] _key;

    public XoRStreamEncoder(byte[] key)
    {
        if (key.Length == 0)
        {
            throw new ArgumentException("Empty key", nameof(key));
        }
        _key = key.ToArray();
    }

    /// <summary>
    /// The response: each challenge byte XOR the key byte at the same position.
    /// </summary>
    public byte[] Encode(byte[] challenge)
    {
        byte[] response = new byte[challenge.Length];
        for (int i = 0; i < challenge.Length; i++)
        {
            response[i] = (byte)(challenge[i] ^ _key[i % _key.Length]);
        }
        return response;
    }
}
