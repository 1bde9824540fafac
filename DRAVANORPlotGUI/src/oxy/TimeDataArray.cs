/*
 * Holds time data points in a fixed array that Set replaces whole and Clear drops. While empty,
 * Count is zero, enumeration yields nothing and indexing throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    public class TimeDataArray : ITimeDataProvider, ITimeDataList
    {
        private TimeDataPoint[] DataPoints;

        public ITimeSource TimeSource {get;}

        public TimeDataPoint this[int index] { get {
            if (DataPoints != null)
            {
                return DataPoints[index];
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }}

        public TimeDataArray(ITimeSource timeSource)
        {
            TimeSource = timeSource;
        }

        public void Set(double[] values)
        {
            DataPoints = new TimeDataPoint[values.Length];
            // Each value's array index becomes its tick, so values {3.0, 4.5} get ticks 0 and 1,
            // which TimeSource turns into X values.
            for (uint i = 0; i < values.Length; i++)
            {
                DataPoints[i] = new TimeDataPoint(i, values[i] ,TimeSource);
            }
        }

        public void Set(TimeDataPoint[] dataPoints)
        {
            // The caller's array is kept, not copied, so later writes to it change what this list
            // returns.
            DataPoints = dataPoints;
        }

        public void Clear()
        {
            DataPoints = null;
        }

        /// <summary>
        /// The IDataPointProvider enumerator and indexer forward to the typed members, so both
        /// views see the same points.
        /// </summary>
        IEnumerator<IDataPointProvider> IEnumerable<IDataPointProvider>.GetEnumerator() => GetEnumerator();

        public int Count => DataPoints != null ? DataPoints.Length : 0;

        IDataPointProvider IReadOnlyList<IDataPointProvider>.this[int index] => this[index];

        public IEnumerator<TimeDataPoint> GetEnumerator()
        {
            return DataPoints != null ? ((IEnumerable<TimeDataPoint>)DataPoints).GetEnumerator() : Enumerable.Empty<TimeDataPoint>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
