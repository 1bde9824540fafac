namespace DRAVANOR.Filter;

/// <summary>
/// Moving average over the last <c>numAvg</c> samples that follows jumps faster: the adaptor maps
/// the distance of a new sample from the current average to the number of slots the sample takes
/// (rounded, at least 1, at most <c>numAvg</c>). An adaptor giving <c>numAvg</c> replaces the
/// whole window, so the average jumps to the sample.
/// </summary>
public class AdaptiveMovingAverage
{
    private readonly double[] _values;
    private readonly Func<double, double> _adaptor;
    private int _next;
    private int _count;

    public AdaptiveMovingAverage(uint numAvg, Func<double, double> adaptor)
    {
        if (numAvg == 0)
        {
            throw new ArgumentOutOfRangeException(nameof(numAvg));
        }
        _values = new double[numAvg];
        _adaptor = adaptor;
    }

    /// <summary>
    /// True once the window is full, after <see cref="Set"/> or <c>numAvg</c> slots of samples.
    /// </summary>
    public bool IsOverflowed => _count == _values.Length;

    /// <summary>
    /// Average of the samples in the window; 0 while empty.
    /// </summary>
    public double Average => _count == 0 ? 0 : _values.Take(_count).Sum() / _count;

    /// <summary>
    /// Restarts the average at <paramref name="value"/>: the whole window holds it.
    /// </summary>
    public void Set(double value)
    {
        Array.Fill(_values, value);
        _count = _values.Length;
        _next = 0;
    }

    /// <summary>
    /// Adds a sample into as many slots as the adaptor gives for its distance from the average.
    /// </summary>
    public void Add(double value)
    {
        double slots = _count == 0 ? 1 : Math.Round(_adaptor(Math.Abs(value - Average)));
        int n = (int)Math.Clamp(double.IsNaN(slots) ? 1 : slots, 1, _values.Length);
        for (int i = 0; i < n; i++)
        {
            if (_count < _values.Length)
            {
                _count++;
            }
            _values[_next] = value;
            _next = (_next + 1) % _values.Length;
        }
    }
}
