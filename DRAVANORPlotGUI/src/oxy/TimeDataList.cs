using System;
using System.Collections;
using System.Collections.Generic;
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Time Data List (based on a List)
    /// </summary>
    public class TimeDataList : ITimeDataProvider, ITimeDataList, ICollection<TimeDataPoint>
    {
        /// <summary>
        /// Points keep their insertion order; ticks are neither sorted nor checked for duplicates.
        /// </summary>
        private readonly List<TimeDataPoint> DataPoints;

        /// <summary>
        /// Time Source
        /// </summary>
        public ITimeSource TimeSource { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="timeSource">Time Source</param>
        public TimeDataList(ITimeSource timeSource){
            TimeSource = timeSource;
            DataPoints = new List<TimeDataPoint>();
        }

        #region DataEnumerators

        /// <summary>
        /// Enumerate Data Points 
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Time Data Point</returns>
        public TimeDataPoint this[int index] => DataPoints[index];

        /// <summary>
        /// Add DataPoints
        /// </summary>
        /// <param name="tick">Time Ticks</param>
        /// <param name="value">Data Value</param>
        public void Add(uint tick, double value){
            // Every added point shares this list's TimeSource, so all points of a list convert
            // ticks the same way.
            DataPoints.Add(new TimeDataPoint(tick, value, TimeSource));
        }

        /// <summary>
        /// Number of Datapoints in this DataList
        /// </summary>
        public int Count => DataPoints.Count;

        /// <summary>
        /// DataPoints are read only? (Currently always False)
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Explicit implementation for OxyPlot's read-only data view; it returns the same instance
        /// as the typed indexer.
        /// </summary>
        IDataPointProvider IReadOnlyList<IDataPointProvider>.this[int index] => this[index];

        /// <summary>
        /// Enumerate all Data Points
        /// </summary>
        /// <returns>Data Point Enumerator</returns>
        public IEnumerator<TimeDataPoint> GetEnumerator() =>
            DataPoints.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => DataPoints.GetEnumerator();

        #endregion

        #region DataEditing

        /// <summary>
        /// Add DataPoint
        /// </summary>
        /// <param name="item">Timed Data Point</param>
        /// <exception cref="NotSupportedException">Always</exception>
        public void Add(TimeDataPoint item) => throw new NotSupportedException();

        /// <summary>
        /// Clear all DataPoints
        /// </summary>
        public void Clear() => DataPoints.Clear();

        /// <summary>
        /// Contains DataPoint
        /// </summary>
        /// <param name="item">Timed Data Point</param>
        /// <returns></returns>
        public bool Contains(TimeDataPoint item) => DataPoints.Contains(item);

        /// <summary>
        /// Copy Data Point Array
        /// </summary>
        /// <param name="array">Target Array</param>
        /// <param name="arrayIndex">Array Index</param>
        public void CopyTo(TimeDataPoint[] array, int arrayIndex) => DataPoints.CopyTo(array, arrayIndex);

        /// <summary>
        /// Remove DataPoint 
        /// </summary>
        /// <param name="item">Timed Data Point</param>
        /// <returns>Successfull</returns>
        /// <exception cref="NotSupportedException">Always</exception>
        public bool Remove(TimeDataPoint item) => throw new NotSupportedException();

        IEnumerator<IDataPointProvider> IEnumerable<IDataPointProvider>.GetEnumerator() => GetEnumerator();

        #endregion

    }
}
