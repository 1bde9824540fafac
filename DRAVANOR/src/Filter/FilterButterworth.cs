namespace DRAVANOR;

/// <summary>
/// State and coefficients of a second-order Butterworth low-pass run sample by sample with
/// <see cref="Butterworth.CalcFiltered"/>. The coefficients are those of
/// <see cref="Butterworth.ButterworthLowPass"/> (cut-off pre-warped with tan(pi*fc/fs)).
/// </summary>
public class FilterButterworth
{
    internal readonly double A, B, C, D, E;

    internal bool Started;
    internal double X1, X2, Y1, Y2;

    private FilterButterworth(double a, double b, double c, double d, double e)
    {
        A = a; B = b; C = c; D = d; E = e;
    }

    /// <summary>
    /// Low-pass with cut-off <paramref name="cutOffFreq"/> for samples taken at <paramref name="sampleFreq"/> (both Hz).
    /// </summary>
    public static FilterButterworth LowPass(double cutOffFreq, double sampleFreq)
    {
        var (a, b, c, d, e) = Butterworth.LowPassCoefficients(cutOffFreq, sampleFreq);
        return new FilterButterworth(a, b, c, d, e);
    }

    /// <summary>
    /// A filter with the same coefficients and the same history.
    /// </summary>
    public FilterButterworth Clone() => (FilterButterworth)MemberwiseClone();
}
