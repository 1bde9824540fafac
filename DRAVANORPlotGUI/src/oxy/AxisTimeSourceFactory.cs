using System;
using System.Diagnostics.CodeAnalysis;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Factory class for <see cref="ITimeSource"/>
    /// </summary>
    public static class AxisTimeSourceFactory
    {
        /// <summary>
        /// Convert <paramref name="internalTs"/> to an <see cref="ITimeSource"/> based on the type of <paramref name="axis"/>
        /// </summary>
        /// <param name="axis">The Axis to base on</param>
        /// <param name="internalTs">The underlying time source to use and adapt</param>
        public static ITimeSource Create(LinearAxis axis, ITimeSource internalTs)
        {
            return axis switch
            {
                TimeSpanAxis => new SConverterTimeSpanAxisSource(internalTs),
                DateTimeOffsetAxis offsetAxis => new SConverterDateTimeOffAxisSource(offsetAxis, internalTs),
                DateTimeAxis => new SConverterDateTimeAxisSource(internalTs) { StartTime = DateTime.Now },
                _ => internalTs
            };
        }
    }

    /// <summary>
    /// Time Source which takes the datatype and thereby the x-axis zero from a given <see cref="LinearAxis"/>"/>
    /// </summary>
    public class AxisTimeSource : ITimeSource
    {
        private readonly ITimeSource SecondsTS;

        private ITimeSource axisTs;

        private LinearAxis axis;

        [MemberNotNullWhen(true, nameof(axis), nameof(axisTs))]
        private bool HasAxis => axis is not null;

        /// <summary>
        /// The current axis used by this source to deduce the datatype of the x-axis
        /// </summary>
        public LinearAxis Axis
        {
            get => axis;
            // The adapter is rebuilt only here, so a change of type on the same axis object is not
            // seen until Axis is assigned again.
            set
            {
                axis = value;
                if (axis is null)
                {
                    axisTs = null;
                    return;
                }

                axisTs = AxisTimeSourceFactory.Create(axis, SecondsTS);
            }
        }

        public AxisTimeSource(ITimeSource secondsTS)
        {
            SecondsTS = secondsTS;
        }

        /// <inheritdoc />
        public double GetXTimeValue(uint Tick)
        {
            // Throws rather than guessing a unit while no axis is set.
            if (!HasAxis)
            {
                throw new Exception("No Valid Axis set");
            }

            return axisTs.GetXTimeValue(Tick);
        }

        /// <inheritdoc />
        public uint GetTickValue(double X)
        {
            if (!HasAxis)
            {
                throw new Exception("No Valid Axis set");
            }

            return axisTs.GetTickValue(X);
        }

        /// <inheritdoc />
        public double GetTickDouble(double X)
        {
            if (!HasAxis)
            {
                throw new Exception("No Valid Axis set");
            }

            return axisTs.GetTickDouble(X);
        }

        /// <inheritdoc />
        public double FromSeconds(double seconds)
        {
            if (!HasAxis)
            {
                throw new Exception("No Valid Axis set");
            }

            return axisTs.FromSeconds(seconds);
        }

        /// <inheritdoc />
        public double ToSeconds(double X)
        {
            if (!HasAxis)
            {
                throw new Exception("No Valid Axis set");
            }

            return axisTs.ToSeconds(X);
        }
    }
}
