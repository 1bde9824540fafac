using System;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Second-order Butterworth low-pass (bilinear transform with pre-warped cut-off), kept as a
    /// running filter: each <dravanor cref="Butterworth.CalcFiltered"/> call takes the next sample.
    /// </summary>
    public class FilterButterworth
    {
        private readonly double b0, b1, b2, a1, a2;
        private double x1, x2, y1, y2;
        private bool started;

        private FilterButterworth(double b0, double b1, double b2, double a1, double a2)
        {
            this.b0 = b0;
            this.b1 = b1;
            this.b2 = b2;
            this.a1 = a1;
            this.a2 = a2;
        }

        /// <summary>
        /// Low-pass with <paramref name="cutOff"/> Hz for samples taken at <paramref name="sampleFreq"/> Hz.
        /// A cut-off at or above half the sample rate passes the signal unchanged; zero or less lets nothing through.
        /// </summary>
        public static FilterButterworth LowPass(double cutOff, double sampleFreq)
        {
            if (cutOff * 2 >= sampleFreq)
            {
                return new FilterButterworth(1, 0, 0, 0, 0);
            }
            if (cutOff <= 0)
            {
                return new FilterButterworth(0, 0, 0, 0, 0);
            }

            double k = Math.Tan(Math.PI * cutOff / sampleFreq);
            double k2 = k * k;
            double norm = 1 / (1 + Math.Sqrt(2) * k + k2);
            double b0 = k2 * norm;
            return new FilterButterworth(b0, 2 * b0, b0, 2 * (k2 - 1) * norm, (1 - Math.Sqrt(2) * k + k2) * norm);
        }

        /// <summary>
        /// A copy with the same coefficients and the same state.
        /// </summary>
        public FilterButterworth Clone() => (FilterButterworth)MemberwiseClone();

        /// <summary>
        /// Filters the next sample. The state starts settled on the first sample, so a constant
        /// signal passes without a start-up transient.
        /// </summary>
        internal double Next(double x)
        {
            if (!started)
            {
                started = true;
                double gain = b0 + b1 + b2;
                x1 = x2 = x;
                y1 = y2 = x * gain / (1 + a1 + a2);
            }

            double y = b0 * x + b1 * x1 + b2 * x2 - a1 * y1 - a2 * y2;
            x2 = x1;
            x1 = x;
            y2 = y1;
            y1 = y;
            return y;
        }
    }

    /// <summary>
    /// Butterworth filters for sampled data.
    /// </summary>
    public static class Butterworth
    {
        /// <summary>
        /// Filters the next sample of a running filter.
        /// </summary>
        public static double CalcFiltered(FilterButterworth filter, double value) => filter.Next(value);

        /// <summary>
        /// Zero-phase low-pass: the data is filtered forward and then backward, so peaks keep their
        /// place. Returns a new array; the input stays unchanged.
        /// </summary>
        /// <param name="data">samples at equal spacing</param>
        /// <param name="deltaTimeInSec">spacing of the samples in seconds</param>
        /// <param name="cutOff">cut-off frequency in Hz</param>
        public static double[] ButterworthLowPass(double[] data, double deltaTimeInSec, double cutOff)
        {
            double[] result = new double[data.Length];

            FilterButterworth forward = FilterButterworth.LowPass(cutOff, 1 / deltaTimeInSec);
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = forward.Next(data[i]);
            }

            FilterButterworth backward = FilterButterworth.LowPass(cutOff, 1 / deltaTimeInSec);
            for (int i = data.Length - 1; i >= 0; i--)
            {
                result[i] = backward.Next(result[i]);
            }

            return result;
        }

        /// <summary>
        /// Removes the offset and the slow parts below <paramref name="cutOff"/> (high-pass): the data
        /// minus its zero-phase low-pass. Returns a new array.
        /// </summary>
        public static double[] ButterworthFilterOffset(double[] data, double deltaTimeInSec, double cutOff)
        {
            double[] low = ButterworthLowPass(data, deltaTimeInSec, cutOff);
            for (int i = 0; i < low.Length; i++)
            {
                low[i] = data[i] - low[i];
            }
            return low;
        }
    }
}
