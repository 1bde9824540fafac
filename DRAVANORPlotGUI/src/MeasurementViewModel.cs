/*
 * Shows one series' reading at a cursor for data binding: the sampled point formatted with the
 * series formatter, the series' axis units, and its visibility. Data is refreshed either with a
 * ready-made point or by resampling the series at a location.
 */
using OxyPlot;
using DRAVANOR.Plot.GUI.oxy;
using System.Windows;

namespace DRAVANOR.Plot.GUI
{
    public class MeasurementViewModel : DRAVANOR.GUI.ViewModelBase
    {
        public DataPointViewModel DataPoint { get; }

        public LineSeriesViewModel Series { get; }

        public string UnitX => Series.Model.XAxis.Unit;
        public string UnitY => Series.Model.YAxis.Unit;

        public Visibility Visibility => Series.Visibility;

        internal MeasurementViewModel(LineSeriesViewModel series, DataPoint dp)
        {
            Series = series;
            DataPoint = new DataPointViewModel(Series.Formatter, dp);
        }

        public void UpdateData(DataPoint dp) => DataPoint.DataPoint = dp;

        /// <summary>
        /// Uses the same X-aligned lookup as MeasureCursor.Moved, so the reading matches what a
        /// measure cursor at that location would sample.
        /// </summary>
        public void UpdateData(double loc) => DataPoint.DataPoint = Series.Model.GetNextXAlignedPoint(loc);
    }
}
