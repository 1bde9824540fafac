using System.Diagnostics;

namespace DRAVANOR.Debugging;

/// <summary>
/// Measures a pulse train: <see cref="Start"/> marks the start of a pulse, <see cref="Stop"/> its
/// end. <see cref="Intervall"/> is the time between the last two starts, <see cref="Duty"/> the
/// length of the last pulse.
/// </summary>
public class PWMTimeCalc
{
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private TimeSpan? _lastStart;

    public TimeSpan Intervall { get; private set; }

    public TimeSpan Duty { get; private set; }

    /// <summary>
    /// Duty as a percentage of the interval; 0 while no interval was measured.
    /// </summary>
    public double DutyPercent => Intervall > TimeSpan.Zero ? Duty / Intervall * 100.0 : 0;

    /// <summary>
    /// Forgets all measurements.
    /// </summary>
    public void Restart()
    {
        _lastStart = null;
        Intervall = TimeSpan.Zero;
        Duty = TimeSpan.Zero;
        _clock.Restart();
    }

    /// <summary>
    /// A pulse starts; from the second start on, the interval is measured.
    /// </summary>
    public void Start()
    {
        TimeSpan now = _clock.Elapsed;
        if (_lastStart is TimeSpan last)
        {
            Intervall = now - last;
        }
        _lastStart = now;
    }

    /// <summary>
    /// The pulse ends; its length becomes the duty. Without a start nothing changes.
    /// </summary>
    public void Stop()
    {
        if (_lastStart is TimeSpan last)
        {
            Duty = _clock.Elapsed - last;
        }
    }
}
