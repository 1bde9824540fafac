using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace DRAVANOR;

/// <summary>
/// An amount of data in bytes, shown with a unit prefix ("3.5 MB").
/// </summary>
public class DataSize
{
    private static readonly string[] DecimalUnits = { "B", "kB", "MB", "GB", "TB" };
    private static readonly string[] BinaryUnits = { "B", "KiB", "MiB", "GiB", "TiB" };

    public ulong Value { get; }

    public DataSize(ulong value)
    {
        Value = value;
    }

    /// <summary>
    /// The size with a decimal (1000-based) unit.
    /// </summary>
    public override string ToString() => ToString(false);

    /// <summary>
    /// The size with a binary (1024-based) unit when <paramref name="binary"/>, else a decimal one.
    /// </summary>
    public string ToString(bool binary) => Format(Value, binary);

    internal static string Format(double value, bool binary)
    {
        string[] units = binary ? BinaryUnits : DecimalUnits;
        double step = binary ? 1024 : 1000;
        int unit = 0;
        while (value >= step && unit < units.Length - 1)
        {
            value /= step;
            unit++;
        }
        string number = unit == 0 ? value.ToString("0", CultureInfo.InvariantCulture) : value.ToString("0.##", CultureInfo.InvariantCulture);
        return $"{number} {units[unit]}";
    }
}

/// <summary>
/// The data transferred so far and the time it took.
/// </summary>
public class DataRate
{
    public DataSize DataSize { get; }
    public TimeSpan Elapsed { get; }

    public DataRate(DataSize dataSize, TimeSpan elapsed)
    {
        DataSize = dataSize;
        Elapsed = elapsed;
    }

    /// <summary>
    /// Bytes per second over the whole transfer.
    /// </summary>
    public double BytesPerSecond => Elapsed > TimeSpan.Zero ? DataSize.Value / Elapsed.TotalSeconds : 0;

    /// <summary>
    /// The rate with a decimal unit ("1.2 MB/s").
    /// </summary>
    public override string ToString() => DataSize.Format(BytesPerSecond, false) + "/s";
}

public delegate void DataProgressDone(DataProgress progress);

/// <summary>
/// Progress of a data transfer: the transferring code reports the bytes moved and completes it;
/// a view follows <see cref="Rate"/> (PropertyChanged "Rate") and <see cref="Done"/>.
/// </summary>
public class DataProgress : INotifyPropertyChanged, IProgress<ulong>
{
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private ulong _transferred;

    /// <param name="transferSize">The total size when known.</param>
    public DataProgress(ulong? transferSize = null)
    {
        TransferSize = transferSize is ulong size ? new DataSize(size) : null;
        Rate = new DataRate(new DataSize(0), TimeSpan.Zero);
    }

    /// <summary>
    /// The total size; null when unknown.
    /// </summary>
    public DataSize? TransferSize { get; }

    public DataRate Rate { get; private set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event DataProgressDone? Done;

    /// <summary>
    /// Adds <paramref name="count"/> transferred bytes.
    /// </summary>
    public void Report(ulong count)
    {
        _transferred += count;
        Rate = new DataRate(new DataSize(_transferred), _clock.Elapsed);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Rate)));
    }

    /// <summary>
    /// The transfer ended.
    /// </summary>
    public void Complete()
    {
        _clock.Stop();
        Done?.Invoke(this);
    }
}
