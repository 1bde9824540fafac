namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Implementation of <see cref="ITimeSource"/> based on second time steps
    /// </summary>
    public class SecondsTimeSource : ITimeSource
    {
        /// <inheritdoc />
        public double FromSeconds(double seconds)
        {
            return seconds;
        }

        /// <inheritdoc />
        public double ToSeconds(double X)
        {
            return X;
        }

        /// <inheritdoc />
        public double GetTickDouble(double X)
        {
            return X;
        }

        /// <inheritdoc />
        public uint GetTickValue(double X)
        {
            // The cast truncates toward zero, so 2.9 becomes tick 2; negative or too large values
            // have no meaningful tick.
            return (uint)X;
        }

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick)
        {
            return Tick;
        }
    }
}
