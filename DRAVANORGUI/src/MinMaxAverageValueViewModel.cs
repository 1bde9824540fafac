/*
 * Each incoming value passes through an AdaptiveMovingAverage, so Value shows the filtered
 * average. The base class still compares the raw incoming numbers when it updates Minimum and
 * Maximum.
 */
using System;
using DRAVANOR.Filter;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///   Implementation of <see cref="ValueMinMaxViewModel"/> with AdaptiveMovingAverage 
    /// </summary>
    public class MinMaxAverageValueViewModel : ValueMinMaxViewModel
    {
        private readonly AdaptiveMovingAverage aavg;

        public MinMaxAverageValueViewModel(uint numAvg, Func<double, double> adaptor) : base()
        {
            aavg = new AdaptiveMovingAverage(numAvg, adaptor);
        }

        /// <summary>
        /// The default adaptor maps a value v to v squared times 0.5; for example, 4 becomes 8.
        /// </summary>
        public MinMaxAverageValueViewModel(uint numAvg) : this(numAvg, val => Math.Pow(val, 2) * 0.5)
        { }

        public bool IsOverflowed { get { return aavg.IsOverflowed; } }

        protected override void Set(double value)
        {
            aavg.Set(value);
            _value = aavg.Average;
        }

        protected override void Add(double value)
        {
            // Until the average reports overflow, each value goes through Set on the average
            // rather than Add.
            if (!IsOverflowed)
            {
                aavg.Set(value);
            }
            else
            {
                aavg.Add(value);
            }
            _value = aavg.Average;
        }
    }
}
