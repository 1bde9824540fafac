namespace DRAVANOR;

/// <summary>
/// Second-order Butterworth filters on sampled signals.
/// </summary>
public static class Butterworth
{
    /// <summary>
    /// Coefficients of the recursion y[n] = a x[n] + b x[n-1] + c x[n-2] + d y[n-1] + e y[n-2];
    /// a + b + c + d + e = 1, so a constant passes with gain 1.
    /// </summary>
    internal static (double a, double b, double c, double d, double e) LowPassCoefficients(double cutOff, double samplingRate)
    {
        double wc = Math.Tan(cutOff * Math.PI / samplingRate);
        if (wc > 10000)
        {
            wc = 10000;
        }
        if (wc < 0)
        {
            wc = 0;
        }
        double k1 = Math.Sqrt(2) * wc;
        double k2 = wc * wc;
        double a = k2 / (1 + k1 + k2);
        double b = 2 * a;
        double c = a;
        double k3 = b / k2;
        double d = -2 * a + k3;
        double e = 1 - (2 * a) - k3;
        return (a, b, c, d, e);
    }

    /// <summary>
    /// Runs one sample through <paramref name="filter"/> and returns the low-passed value. The
    /// first sample sets the history, so a signal starting at a constant level has no start-up step.
    /// </summary>
    public static double CalcFiltered(FilterButterworth filter, double input)
    {
        if (!filter.Started)
        {
            filter.X1 = filter.X2 = filter.Y1 = filter.Y2 = input;
            filter.Started = true;
        }
        double output = filter.A * input + filter.B * filter.X1 + filter.C * filter.X2
                        + filter.D * filter.Y1 + filter.E * filter.Y2;
        filter.X2 = filter.X1;
        filter.X1 = input;
        filter.Y2 = filter.Y1;
        filter.Y1 = output;
        return output;
    }

    /// <summary>
    /// Digital Butterworth2 Low Pass Filter For Signal and Image Processing
    /// </summary>
    /// <param name="indata">An array of doubles to be filtered in place (it originally contained the unfiltered signal)</param>
    /// <param name="deltaTimeinsec">The time difference between data in '''indata'''</param>
    /// <param name="CutOff">The cut-off frequency (Hz)</param>
    public static double[] ButterworthLowPass(double[] indata, double deltaTimeinsec, double CutOff)
    {
        if (indata == null || indata.Length == 0) return indata!;

        // A cut-off of zero lets nothing through, so every sample is zeroed.
        if (CutOff == 0)
        {
            for (int i = 0; i < indata.Length; i++)
            {
                indata[i] = 0;
            }
            return indata;
        }

        // At the Nyquist frequency, tan(pi/2) is used for wc, so the input is returned
        // unchanged.
        if (CutOff * 2 == (1 / deltaTimeinsec)) return indata; //Prevent divide by zero

        double Samplingrate = 1 / deltaTimeinsec;
        long dF2 = indata.Length - 1;        // The data range is set with dF2
        // Two edge points are padded on each side, taken from the first and last samples,
        // which damps the start-up transient.
        double[] Dat2 = new double[dF2 + 4]; // Array with 4 extra points front and back
        double[] data = indata; // Ptr., changes passed array

        // Copy indata to Dat2
        for (long r = 0; r < dF2; r++)
        {
            Dat2[2 + r] = indata[r];
        }
        Dat2[1] = Dat2[0] = indata[0];
        Dat2[dF2 + 3] = Dat2[dF2 + 2] = indata[dF2];

        double pi = 3.14159265358979;
        // This pre-warps the cut-off with tan(pi·fc/fs). For fc = 1 and fs = 100, wc ≈ 0.0314.
        double wc = Math.Tan(CutOff * pi / Samplingrate);

        if (wc > 10000)
        {
            wc = 10000;
        }

        if (wc < 0)
        {
            wc = 0;
        }

        // These are the second-order Butterworth coefficients, a = b/2 = c and d + e = 1 - 4a,
        // so a constant input passes with gain 1.
        double k1 = 1.414213562 * wc; // Sqrt(2) * wc
        double k2 = wc * wc;
        double a = k2 / (1 + k1 + k2);
        double b = 2 * a;
        double c = a;
        double k3 = b / k2;
        double d = -2 * a + k3;
        double e = 1 - (2 * a) - k3;

        // RECURSIVE TRIGGERS - ENABLE filter is performed (first, last points constant)
        double[] DatYt = new double[dF2 + 4];
        DatYt[1] = DatYt[0] = indata[0];
        // The first pass runs forward over the padded signal.
        for (long s = 2; s < dF2 + 2; s++)
        {
            DatYt[s] = a * Dat2[s] + b * Dat2[s - 1] + c * Dat2[s - 2] + d * DatYt[s - 1] + e * DatYt[s - 2];
        }
        DatYt[dF2 + 3] = DatYt[dF2 + 2] = DatYt[dF2 + 1];

        // FORWARD filter
        double[] DatZt = new double[dF2 + 2];
        DatZt[dF2] = DatYt[dF2 + 2];
        DatZt[dF2 + 1] = DatYt[dF2 + 3];
        // The second pass runs backward over the first pass's output; filtering in both
        // directions cancels the phase shift.
        for (long t = -dF2 + 1; t <= 0; t++)
        {
            DatZt[-t] = a * DatYt[-t + 2] + b * DatYt[-t + 3] + c * DatYt[-t + 4] + d *
              DatZt[-t + 1] + e * DatZt[-t + 2];
        }

        // Calculated points copied for return
        for (long p = 0; p < dF2; p++)
        {
            // NaN or infinite results are replaced by 0 so the plot gets finite values.
            if (double.IsNaN(DatZt[p])) data[p] = 0; 
            else if (double.IsInfinity(DatZt[p])) data[p] = 0;
            else if (double.IsNegativeInfinity(DatZt[p])) data[p] = 0;
            else if (double.IsPositiveInfinity(DatZt[p])) data[p] = 0;
            else data[p] = DatZt[p];
        }
        return data;
    }

    /// <summary>
    /// Removes the slow part (offset) of a signal: the input minus its low-pass with cut-off
    /// <paramref name="cutOff"/>. The input stays unchanged; the result has the same length.
    /// </summary>
    /// <param name="input">The signal.</param>
    /// <param name="deltaTimeinsec">The time between two samples in seconds.</param>
    /// <param name="cutOff">The cut-off frequency in Hz.</param>
    public static double[] ButterworthFilterOffset(double[] input, double deltaTimeinsec, double cutOff)
    {
        double[] low = ButterworthLowPass(input.ToArray(), deltaTimeinsec, cutOff);
        for (int i = 0; i < low.Length; i++)
        {
            low[i] = input[i] - low[i];
        }
        return low;
    }
}
