/*
 * Extension helpers for OxyPlot series that read X and Y data the same way from three kinds of
 * backing data: an ITimeDataSource, an IDataPointProviderCollection, or the series' own Points
 * list. Most public methods check ItemsSource in that order and pass the work to the overload for
 * the matching kind. Range queries, nearest-point lookup and min/max scans build on these readers.
 * Zooming, marker updates, merging new Y values onto an existing X axis, and text reports all use
 * the same dispatch.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.settings;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace DRAVANOR.Plot.GUI.oxy
{
    public static class SeriesExtensions
    {
        /// <summary>
        /// Looks up the series' X axis by its key on the owning plot model. It returns quietly if
        /// the series is not attached to a model or no axis matches the key.
        /// </summary>
        private static void SetZoomToTime(this LineSeries series, double mod)
        {
            var plotModel = series.PlotModel;
            if (plotModel is null) { return; }
            var xAxis = plotModel.GetAxis(series.XAxisKey);
            if (xAxis is null) { return; }
            // The X span comes from GetMinMaxX, which reads ItemsSource. A series whose data lives
            // only in Points makes that call throw.
            xAxis.ZoomTime(series.GetMinMaxX(), mod);
        }

        /// <summary>
        /// Same pattern as SetZoomToTime, but for the Y axis. The span is the smallest and largest
        /// Y over all of the series' points.
        /// </summary>
        private static void SetZoomToValue(this LineSeries series, double mod)
        {
            var plotModel = series.PlotModel;
            if (plotModel is null) { return; }
            var yAxis = plotModel.GetAxis(series.YAxisKey);
            if (yAxis is null) { return; }
            yAxis.ZoomValue(series.GetMinMaxY(), mod);
        }

        /// <summary>
        /// Zooms both axes to fit this series, then asks for one redraw. mod is passed unchanged to
        /// both axis zoom calls.
        /// </summary>
        public static void ZoomTo(this LineSeries series, double mod)
        {
            var plotModel = series.PlotModel;
            if (plotModel is null) { return; }
            series.SetZoomToTime(mod);
            series.SetZoomToValue(mod);
            // Passing false redraws with the new axis ranges but does not reprocess the series
            // data.
            plotModel.InvalidatePlot(false);
        }

        /// <summary>
        /// Hidden series are skipped, so zooming on them leaves the axes unchanged.
        /// </summary>
        public static void ZoomTo(this LineSeriesViewModel series, double mod)
        {
            if (!series.IsVisible) { return; }
            series.Model.ZoomTo(mod);
        }

        /// <summary>
        /// Takes the first and last X as min and max, so it relies on the data being in ascending X
        /// order. An empty source gives (NaN, NaN).
        /// </summary>
        public static (double, double) GetMinMaxX(this XYAxisSeries series)
        {
            var xdata = series.GetXData();
            return (xdata.FirstOrDefault(double.NaN), xdata.LastOrDefault(double.NaN));
        }

        /// <summary>
        /// Returns false only when the sequence has no series at all. The largest MaxX is taken
        /// with a running comparison that starts from zero.
        /// </summary>
        public static bool TryGetMaxX(this IEnumerable<XYAxisSeries> series, out double max)
        {
            var hasData = false;
            max = 0;
            foreach (var ser in series)
            {
                hasData = true;
                if (ser.MaxX > max) { max = ser.MaxX; }
            }

            return hasData;
        }
        public static bool TryGetMaxX(this IEnumerable<XYAxisSeriesViewModel> series, out double max) 
            => series.Select(vm => vm.Model).TryGetMaxX(out max);

        /// <summary>
        /// Uses the time of the first and last items, so the source must be in time order. An empty
        /// source gives (NaN, NaN) instead of throwing.
        /// </summary>
        public static (double, double) GetMixMaxX(this ITimeDataSource tdl)
        {
            if (tdl.Count == 0) { return (double.NaN, double.NaN); }
            return (TimeDataProviderHelpers.GetTime(tdl.First()), TimeDataProviderHelpers.GetTime(tdl.Last()));
        }

        /// <summary>
        /// Reads the X of the first and last points. For points at X 2, 5 and 9 the result is (2,
        /// 9).
        /// </summary>
        public static (double, double) GetMixMaxX(this List<DataPoint> dataPoints)
        {
            if (dataPoints.Count == 0) { return (double.NaN, double.NaN); }
            return (dataPoints[0].X, dataPoints[dataPoints.Count - 1].X);
        }

        /// <summary>
        /// Combines the per-series X spans. An empty series reports NaN, and every comparison with
        /// NaN is false, so it leaves min and max unchanged. If every series is empty, the result
        /// stays (+Infinity, -Infinity).
        /// </summary>
        public static (double, double) GetMinMaxX(this IEnumerable<LineSeries> series)
        {
            var min = double.PositiveInfinity;
            var max = double.NegativeInfinity;
            foreach (var ser in series)
            {
                var (serMin, serMax) = ser.GetMinMaxX();
                if (serMax > max) { max = serMax; }
                if (serMin < min) { min = serMin; }
            }

            return (min, max);
        }

        /// <summary>
        /// A single pass that tracks the smallest and largest value. For 3, -1, 5 it returns (-1,
        /// 5). An empty sequence gives (+Infinity, -Infinity), which callers can spot because min
        /// is greater than max.
        /// </summary>
        private static (double min, double max) GetMinMaxY(this IEnumerable<double> values)
        {
            var min = double.PositiveInfinity;
            var max = double.NegativeInfinity;
            foreach (var y in values)
            {
                if (y < min) { min = y; }
                if (y > max) { max = y; }
            }

            return (min, max);
        }

        /// <summary>
        /// Folds the per-sequence results together. An empty inner sequence gives (+Infinity,
        /// -Infinity) and so changes nothing. For [[1, 4], [], [-2]] the result is (-2, 4).
        /// </summary>
        private static (double min, double max) GetMinMaxY(this IEnumerable<IEnumerable<double>> datas)
        {
            var min = double.PositiveInfinity;
            var max = double.NegativeInfinity;
            foreach (var data in datas)
            {
                var (dataMin, dataMax) = GetMinMaxY(data);
                if (dataMax > max) { max = dataMax; }
                if (dataMin < min) { min = dataMin; }
            }

            return (min, max);
        }

        public static (double, double) GetMinMaxY(this LineSeries series)
        {
            return series.GetYData().GetMinMaxY();
        }

        /// <summary>
        /// Y span across several series. It finds the data source for each series the same way as
        /// GetYData.
        /// </summary>
        public static (double, double) GetMinMaxY(this IEnumerable<LineSeries> series)
        {
            return series.Select(ser => ser.GetYData()).GetMinMaxY();
        }

        /// <summary>
        /// Only points strictly inside the X range count, because this uses the exclusive
        /// GetYData(range). A point sitting exactly on a bound is left out.
        /// </summary>
        public static (double, double) GetMinMaxY(this IEnumerable<LineSeries> series, (double, double) range)
        {
            return series.Select(ser => ser.GetYData(range)).GetMinMaxY();
        }

        /// <summary>
        /// Returns the point whose X is nearest to X, assuming points are sorted by X. A tie goes
        /// to the earlier point. An X before the first point or after the last point clamps to that
        /// end point. For X values 0, 10, 20: X=14 gives 10, X=16 gives 20, and X=15 gives 10. An
        /// empty list gives DataPoint.Undefined.
        /// </summary>
        public static DataPoint GetNextXAlignedPoint(this List<DataPoint> points, double X)
        {
            if (points.Count == 0) { return DataPoint.Undefined; }
            var inst = 0;
            // Stops at the first point whose X is greater than X. Points with equal X are passed,
            // so inst ends one past the last point at or before X.
            while (inst < points.Count && X >= points[inst].X) { inst++; }
            DataPoint pt = default;
            // inst equal to Count means X is at or beyond the last point. inst equal to 0 means X
            // is before the first point.
            if (inst == points.Count) { pt = points[inst - 1]; }
            else if (inst == 0) { pt = points[0]; }
            else
            {
                // pt is the last point at or before X, and the next point is chosen only if it is
                // strictly closer. Strict comparison is why a tie stays with the earlier point.
                pt = points[inst - 1];
                if (inst < points.Count)
                {
                    var nxt = points[inst];
                    if (nxt.X - X < X - pt.X) { pt = nxt; }
                }
            }

            return pt;
        }

        public static DataPoint GetNextXAlignedPoint(this ITimeDataSource points, double X)
        {
            // Same nearest-point rule as the list version, but the comparison is made in ticks. X
            // is converted once, so the tick distances stay comparable. An empty source gives
            // DataPoint.Undefined.
            if (points.Count == 0) { return DataPoint.Undefined; }
            // Converting X to ticks once lets both neighbours be measured in the same tick units.
            var tick = points.TimeSource.GetTickDouble(X);
            var count = points.Count;
            var inst = 0;
            while (inst < count && tick >= points[inst].Tick) { inst++; }
            TimeDataPoint pt;
            if (inst == points.Count) { pt = points[inst - 1]; }
            else if (inst == 0) { pt = points[0]; }
            else
            {
                pt = points[inst - 1];
                if (inst < count)
                {
                    var nxt = points[inst];
                    if (nxt.Tick - tick < tick - pt.Tick) { pt = nxt; }
                }
            }

            // The chosen time point is turned back into a DataPoint, so callers get the same type
            // as the other overloads.
            return pt.GetDataPoint();
        }

        /// <summary>
        /// Same nearest-point rule as the list version, applied through the provider interface.
        /// GetDataPoint is called again on each comparison rather than being cached.
        /// </summary>
        public static DataPoint GetNextXAlignedPoint(this IDataPointProviderCollection points, double X)
        {
            var cnt = points.Count;
            if (cnt == 0) { return DataPoint.Undefined; }
            var inst = 0;
            while (inst < cnt && X >= points[inst].GetDataPoint().X) { inst++; }
            DataPoint pt;
            if (inst == cnt) { pt = points[inst - 1].GetDataPoint(); }
            else if (inst == 0) { pt = points[0].GetDataPoint(); }
            else
            {
                pt = points[inst - 1].GetDataPoint();
                if (inst < cnt)
                {
                    var nxt = points[inst].GetDataPoint();
                    if (nxt.X - X < X - pt.X) { pt = nxt; }
                }
            }

            return pt;
        }

        /// <summary>
        /// Chooses the backing data in the same priority order used across this class: time source
        /// first, then provider collection, then the series' Points list.
        /// </summary>
        public static DataPoint GetNextXAlignedPoint(this LineSeries series, double X)
        {
            if(series.ItemsSource is ITimeDataSource tds)
            {
                return GetNextXAlignedPoint(tds, X);
            }
            else if(series.ItemsSource is IDataPointProviderCollection data)
            {
                return GetNextXAlignedPoint(data, X);
            }

            return GetNextXAlignedPoint(series.Points, X);
        }

        public static Axis GetXAxis(this XYAxisSeries series) => series.XAxis;

        public static Axis GetYAxis(this XYAxisSeries series) => series.YAxis;

        /// <summary>
        /// Compares YAxisKey with the axis Key as a string. A series whose key is null matches only
        /// an axis whose key is also null.
        /// </summary>
        public static IEnumerable<T> GetSeriesOnSameYAxis<T>(this IEnumerable<T> series, Axis axis) where T : XYAxisSeries
            => series.Where(ser => ser.YAxisKey == axis.Key);

        public static IEnumerable<T> GetSeriesWithData<T>(this IEnumerable<T> series) where T : XYAxisSeries
            => series.Where(ser => ser.SeriesHasPoints());

        public static IEnumerable<LineSeries> GetLineSeries(this IEnumerable<XYAxisSeries> series) => series.OfType<LineSeries>();

        public static IEnumerable<LineSeries> GetLineSeriesWithData(this IEnumerable<XYAxisSeries> series) => series.GetLineSeries().GetSeriesWithData();

        public static bool HasPoints(this XYAxisSeriesViewModel series) => series.Model.SeriesHasPoints();

        /// <summary>
        /// Checks ItemsSource first. If ItemsSource is of another kind, DataPointSeries and
        /// ScatterSeries fall back to counting their Points. Any other series type throws.
        /// </summary>
        public static bool SeriesHasPoints(this XYAxisSeries series)
        {
            if(series.ItemsSource is ITimeDataSource tds)
            {
                return tds.Count != 0;
            }
            else if(series.ItemsSource is IDataPointProviderCollection dpc)
            {
                return dpc.Count != 0;
            }
            else if (series is DataPointSeries dps)
            {
                return dps.Points.Count != 0;
            }
            else if(series is ScatterSeries scs)
            {
                return scs.Points.Count != 0;
            }

            // Reached only by series types other than DataPointSeries or ScatterSeries when
            // ItemsSource is not a known source.
            throw new ArgumentException("Unsupported Series Type");
        }

        public static IEnumerable<double> GetYData(this ITimeDataSource dataSource) => dataSource.Select(dp => dp.Value);

        public static IEnumerable<double> GetYData(this IDataPointProviderCollection dataSource) => dataSource.Select(dp => dp.GetDataPoint().Y);

        public static IEnumerable<double> GetYData(this List<DataPoint> dataPoints) => dataPoints.Select(pt => pt.Y);

        /// <summary>
        /// Unlike GetXData, this falls back to series.Points, so it works for series filled
        /// directly through Points.
        /// </summary>
        public static IEnumerable<double> GetYData(this LineSeries series)
        {
            if(series.ItemsSource is ITimeDataSource tds)
            {
                return tds.GetYData();
            }
            else if(series.ItemsSource is IDataPointProviderCollection dpc)
            {
                return dpc.GetYData();
            }

            return series.Points.GetYData();
        }

        public static IEnumerable<double> GetXData(this ITimeDataSource dataSource) => dataSource.Select(item => TimeDataProviderHelpers.GetTime(item));

        public static IEnumerable<double> GetXData(this IDataPointProviderCollection dataSource) => dataSource.Select(item => item.GetDataPoint().X);

        public static IEnumerable<double> GetXData(this List<DataPoint> dataPoints) => dataPoints.Select(pt => pt.X);

        /// <summary>
        /// No Points fallback here: a series without a time source or provider collection throws.
        /// Zooming and GetMinMaxX go through this method.
        /// </summary>
        public static IEnumerable<double> GetXData(this XYAxisSeries series)
        {
            if (series.ItemsSource is ITimeDataSource tds)
            {
                return tds.GetXData();
            }
            else if (series.ItemsSource is IDataPointProviderCollection dpc)
            {
                return dpc.GetXData();
            }

            throw new ArgumentException("Unsupported Data Source set to XY Axis Series");
        }

        /// <summary>
        /// The bounds are turned into ticks before filtering, and both ends are exclusive. Items
        /// whose tick equals either bound are dropped.
        /// </summary>
        public static IEnumerable<TimeDataPoint> GetData(this ITimeDataSource dataSource, (double, double) range)
        {
            var minTick = dataSource.TimeSource.GetTickValue(range.Item1);
            var maxTick = dataSource.TimeSource.GetTickValue(range.Item2);
            return dataSource.Where(item => item.Tick > minTick && item.Tick < maxTick);
        }

        /// <summary>
        /// Same tick conversion as GetData, but both bounds are inclusive.
        /// </summary>
        public static IEnumerable<TimeDataPoint> GetDataInc(this ITimeDataSource dataSource, (double, double) range)
        {
            var minTick = dataSource.TimeSource.GetTickValue(range.Item1);
            var maxTick = dataSource.TimeSource.GetTickValue(range.Item2);
            return dataSource.Where(item => item.Tick >= minTick && item.Tick <= maxTick);
        }

        public static IEnumerable<DataPoint> GetData(this IDataPointProviderCollection dataSource)
            => dataSource.Select(item => item.GetDataPoint());

        public static IEnumerable<DataPoint> GetData(this IDataPointProviderCollection dataSource, (double, double) range) 
            => dataSource.GetData().Where(dataPoint => dataPoint.X > range.Item1 && dataPoint.X < range.Item2);

        public static IEnumerable<DataPoint> GetData(this List<DataPoint> dataPoints, (double, double) range) 
            => dataPoints.Where(dataPoint => dataPoint.X > range.Item1 && dataPoint.X < range.Item2);

        public static IEnumerable<DataPoint> GetDataInc(this IDataPointProviderCollection dataSource, (double, double) range) 
            => dataSource.GetData().Where(dataPoint => dataPoint.X >= range.Item1 && dataPoint.X <= range.Item2);

        public static IEnumerable<DataPoint> GetDataInc(this List<DataPoint> dataPoints, (double, double) range) 
            => dataPoints.Where(dataPoint => dataPoint.X >= range.Item1 && dataPoint.X <= range.Item2);

        public static IEnumerable<double> GetYData(this ITimeDataSource dataSource, (double, double) range)
            => dataSource.GetData(range).Select(item => item.Value);

        public static IEnumerable<double> GetYData(this IDataPointProviderCollection dataSource, (double, double) range)
            => dataSource.GetData(range).Select(dataPoint => dataPoint.Y);

        public static IEnumerable<double> GetYData(this List<DataPoint> dataPoints, (double, double) range)
            => dataPoints.GetData(range).Select(dataPoint => dataPoint.Y);

        public static IEnumerable<double> GetYDataInc(this ITimeDataSource dataSource, (double, double) range)
            => dataSource.GetDataInc(range).Select(item => item.Value);

        public static IEnumerable<double> GetYDataInc(this IDataPointProviderCollection dataSource, (double, double) range)
            => dataSource.GetDataInc(range).Select(dataPoint => dataPoint.Y);

        public static IEnumerable<double> GetYDataInc(this List<DataPoint> dataPoints, (double, double) range)
            => dataPoints.GetDataInc(range).Select(dataPoint => dataPoint.Y);

        /// <summary>
        /// Exclusive range, routed with the same source priority as GetYData.
        /// </summary>
        public static IEnumerable<double> GetYData(this LineSeries series, (double, double) range)
        {
            if (series.ItemsSource is ITimeDataSource tds)
            {
                return tds.GetYData(range);
            }
            else if (series.ItemsSource is IDataPointProviderCollection dpc)
            {
                return dpc.GetYData(range);
            }

            return series.Points.GetYData(range);
        }

        /// <summary>
        /// Inclusive counterpart of GetYData(range). Points exactly on either bound are kept.
        /// </summary>
        public static IEnumerable<double> GetYDataInc(this LineSeries series, (double, double) range)
        {
            if (series.ItemsSource is ITimeDataSource tds)
            {
                return tds.GetYDataInc(range);
            }
            else if (series.ItemsSource is IDataPointProviderCollection dpc)
            {
                return dpc.GetYDataInc(range);
            }

            return series.Points.GetYDataInc(range);
        }

        /// <summary>
        /// Uses only the X of the two points. The range between those X values is built by
        /// DoubleHelper.GetRange.
        /// </summary>
        public static double GetYDataAMV(this LineSeries series, DataPoint a, DataPoint b)
            => series.GetYDataAMV(a.X, b.X);

        public static double GetYDataAMV(this LineSeries series, double a, double b)
            => series.GetYDataAMV(DoubleHelper.GetRange(a, b));

        /// <summary>
        /// Uses the inclusive reader, so samples exactly at the range ends are part of the
        /// calculation.
        /// </summary>
        public static double GetYDataAMV(this LineSeries series, (double, double) range)
            => DoubleHelper.CalcAMV(series.GetYDataInc(range));

        public static double GetYDataAMV(this LineSeries series)
            => DoubleHelper.CalcAMV(series.GetYData());

        /// <summary>
        /// Gives the X distance between the first two samples only. It is not the full span of the
        /// data.
        /// </summary>
        public static double GetXRange(this LineSeries series)
        {
            if(series.ItemsSource is ITimeDataSource tds)
            {
                // Both ticks are turned into X time values before subtracting, so the result is in
                // axis units, not ticks.
                return tds.TimeSource.GetXTimeValue(tds[1].Tick) - tds.TimeSource.GetXTimeValue(tds[0].Tick);
            }
            else if(series.ItemsSource is IDataPointProviderCollection data)
            {
                return data[1].GetDataPoint().X - data[0].GetDataPoint().X;
            }

            return series.Points[1].X - series.Points[0].X;
        }

        /// <summary>
        /// The spacing from GetXRange is converted to seconds by the given time source, not by the
        /// series' own source.
        /// </summary>
        public static double GetXRangeInSeconds(this LineSeries series, ITimeSource timeSource) => timeSource.ToSeconds(series.GetXRange());

        /// <summary>
        /// Picks the concrete overload by runtime type, because the overloads below need
        /// TimeDataList or TimeDataArray. Any other ITimeDataSource implementation throws.
        /// </summary>
        public static void CreateDataMergedFromSeriesX(this LineSeries series, ITimeDataSource tdSrc, double[] yValues)
        {
            if(tdSrc is TimeDataList tdl)
            {
                series.CreateDataMergedFromSeriesX(tdl, yValues);
            }
            else if (tdSrc is TimeDataArray tdp)
            {
                series.CreateDataMergedFromSeriesX(tdp, yValues);
            }
            else
            {
                throw new ArgumentException("Unknown TimeDataSouce Type", nameof(tdSrc));
            }
        }

        /// <summary>
        /// Builds a new array on the same time source as tdSrc and loads yValues into it. The new
        /// array replaces the series' ItemsSource.
        /// </summary>
        public static void CreateDataMergedFromSeriesX(this LineSeries series, TimeDataArray tdSrc, double[] yValues)
        {
            var data = new TimeDataArray(tdSrc.TimeSource);
            data.Set(yValues);
            series.ItemsSource = data;
        }

        /// <summary>
        /// Pairs the tick at index i of tdSrc with yValues[i]. tdSrc must have at least as many
        /// items as yValues. For ticks 10, 20, 30 and values 1, 2 the result is (10, 1) and (20,
        /// 2).
        /// </summary>
        public static void CreateDataMergedFromSeriesX(this LineSeries series, TimeDataList tdSrc, double[] yValues)
        {
            var data = new TimeDataList(tdSrc.TimeSource);
            for (var i = 0; i < yValues.Length; i++)
            {
                data.Add(tdSrc[i].Tick, yValues[i]);
            }

            series.ItemsSource = data;
        }

        /// <summary>
        /// Appends points that pair each source X with the Y at the same index. Existing points in
        /// series.Points are kept, and ItemsSource is not changed.
        /// </summary>
        public static void CreateDataMergedFromSeriesX(this LineSeries series, List<DataPoint> points, double[] yValues)
        {
            for (var i = 0; i < yValues.Length; i++)
            {
                series.Points.Add(new DataPoint(points[i].X, yValues[i]));
            }
        }

        /// <summary>
        /// Like the list version: appends to series.Points by index, using the X from each provider
        /// point.
        /// </summary>
        public static void CreateDataMergedFromSeriesX(this LineSeries series, IDataPointProviderCollection tdpSrc, double[] yValues)
        {
            for (var i = 0; i < yValues.Length; i++)
            {
                series.Points.Add(new DataPoint(tdpSrc[i].GetDataPoint().X, yValues[i]));
            }
        }

        /// <summary>
        /// Uses another series as the source of X values. Its backing data is chosen in the usual
        /// order: time source, then provider collection, then Points.
        /// </summary>
        public static void CreateDataMergedFromSeriesX(this LineSeries series, LineSeries timeSource, double[] yValues)
        {
            if (timeSource.ItemsSource is ITimeDataSource tds)
            {
                series.CreateDataMergedFromSeriesX(tds, yValues);
            }
            else if (timeSource.ItemsSource is IDataPointProviderCollection data)
            {
                series.CreateDataMergedFromSeriesX(data, yValues);
            }
            else
            {
                series.CreateDataMergedFromSeriesX(timeSource.Points, yValues);
            }
        }

        /// <summary>
        /// Series that are neither LineSeries nor ScatterSeries are left alone.
        /// </summary>
        public static void UpdateMarkers(this XYAxisSeries series, bool enable)
        {
            if(series is LineSeries line)
            {
                line.UpdateMarkers(enable);
            }
            else if(series is ScatterSeries scatter)
            {
                scatter.UpdateMarkers(enable);
            }
        }

        /// <summary>
        /// Markers are configured first on every call, and only then switched on or off.
        /// </summary>
        public static void UpdateMarkers(this LineSeries series, bool enable)
        {
            series.ConfigureMarkers();
            if (enable)
            {
                series.EnableMarkers();
            }
            else
            {
                series.DisableMarkers();
            }
        }

        /// <summary>
        /// Only ConfigureMarkers is called. The enable flag does not change anything for scatter
        /// series.
        /// </summary>
        public static void UpdateMarkers(this ScatterSeries series, bool enable)
        {
            series.ConfigureMarkers();
        }

        /// <summary>
        /// Extension methods bind at compile time, so this picks the Report overload from the
        /// runtime type. LineSeries and LinearBarSeries are checked before DataPointSeries because
        /// they derive from it. Otherwise the less specific report would be chosen.
        /// </summary>
        public static void ToReport(this Series series, StreamWriter wr)
        {
            (series is LinearBarSeries lbs ? (Action<StreamWriter>)((_wr) => lbs.Report(_wr))
                : series is LineSeries ls ? ((_wr) => ls.Report(_wr))
                : series is DataPointSeries dps ? ((_wr) => dps.Report(_wr))
                : series is XYAxisSeries xyas ? ((_wr) => xyas.Report(_wr))
                : ((_wr) => series.Report(_wr)))(wr);
        }

        /// <summary>
        /// Base report: a header with the runtime type name, then the title. The more specific
        /// reports build on this one.
        /// </summary>
        public static void Report(this Series series, StreamWriter wr)
        {
            wr.WriteLine($"[Series:{series.GetType().Name}]");
            wr.WriteLine($"Title:{series.Title}");
        }

        /// <summary>
        /// The cast makes the compiler pick the Series overload. Calling Report on the XYAxisSeries
        /// directly would bind back to this same method and recurse without end.
        /// </summary>
        public static void Report(this XYAxisSeries series, StreamWriter wr)
        {
            ((Series)series).Report(wr);
            wr.WriteLine($"XAxisKey:{series.XAxisKey}");
            wr.WriteLine($"XAxis:{series.XAxis}");
            wr.WriteLine($"YAxisKey:{series.YAxisKey}");
            wr.WriteLine($"YAxis:{series.YAxis}");
        }

        /// <summary>
        /// A series with no ItemsSource reports its Points. A provider collection reports itself.
        /// Any other source kind throws.
        /// </summary>
        public static void ReportDataPoints(this DataPointSeries series, StreamWriter wr)
        {
            if(series.ItemsSource is null)
            {
                series.Points.ToReport(wr);
                return;
            }

            if (series.ItemsSource is IDataPointProviderCollection data)
            {
                data.ToReport(wr);
                return;
            }

            throw new Exception("Unsupported Items Source");
        }

        /// <summary>
        /// Writes only the Series and axis lines. The cast stops the call from binding back to this
        /// overload.
        /// </summary>
        public static void Report(this DataPointSeries series, StreamWriter wr)
        {
            ((XYAxisSeries)series).Report(wr);
        }

        /// <summary>
        /// Writes the shared header and axis lines through the DataPointSeries overload, then lists
        /// the data points.
        /// </summary>
        public static void Report(this LinearBarSeries series, StreamWriter wr)
        {
            ((DataPointSeries)series).Report(wr);
            series.ReportDataPoints(wr);
        }

        /// <summary>
        /// Same order as the bar series report: header and axis lines first, then the points.
        /// </summary>
        public static void Report(this LineSeries series, StreamWriter wr)
        {
            ((DataPointSeries)series).Report(wr);
            series.ReportDataPoints(wr);
        }
    }
}
