namespace DRAVANOR;

/// <summary>
/// Reads a stream bit by bit, lowest bit of each byte first.
/// </summary>
public sealed class BitReader : IDisposable
{
    private readonly Stream _stream;
    private readonly bool _leaveOpen;
    private int _current;
    private int _bit = 8;

    public BitReader(Stream stream, bool leaveOpen)
    {
        _stream = stream;
        _leaveOpen = leaveOpen;
    }

    /// <summary>
    /// The next bit; false when the stream has no more.
    /// </summary>
    public bool TryReadBoolean(out bool value)
    {
        if (_bit == 8)
        {
            int next = _stream.ReadByte();
            if (next < 0)
            {
                value = false;
                return false;
            }
            _current = next;
            _bit = 0;
        }
        value = (_current >> _bit++ & 1) != 0;
        return true;
    }

    public void Dispose()
    {
        if (!_leaveOpen) _stream.Dispose();
    }
}
