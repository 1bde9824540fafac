/*
 * Builds cursors and their view models, attaches them to a time plot, and rebuilds existing cursor
 * view models for a new set of line series. Creation goes from the view model down: each
 * Create*ViewModel calls the matching Create* for the cursor and wraps it. ReConfigure makes a
 * fresh view model of the same kind with the old proxy and title. It then moves the new cursor to
 * where the old one was. The old view models are left untouched here.
 */
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVANOR.Plot.GUI
{
    internal static class CursorFactory
    {
        /// <summary>
        /// Without a dedicated cursor Y axis on the plot, the cursor uses the given series' own
        /// axes. Otherwise it goes on the plot's time axis and cursor axis. The plot is then
        /// redrawn with its data refreshed.
        /// </summary>
        public static void Add(this ITimePlotViewModel plotVM, CursorBaseViewModel cursorVM, XYAxisSeries series, double? location)
        {

            String XAxisKey, YAxisKey;

            if (plotVM.yAxisCursor == null)
            {
                XAxisKey = series.XAxisKey;
                YAxisKey = series.YAxisKey;
            }
            else
            {
                XAxisKey = plotVM.xAxisTime.Key;
                YAxisKey = plotVM.yAxisCursor.Key;
            }
            cursorVM.Cursor.Add(plotVM, XAxisKey, YAxisKey, location);
            plotVM.InvalidatePlot(true);
        }

        public static CursorViewModel CreateCursorViewModel(IPlotAnnotationCleanUpProxy proxy, string title) => new (CreateCursor(proxy, title));

        public static Cursor CreateCursor(IPlotAnnotationCleanUpProxy proxy, string title) => new (proxy, title);

        public static AlignedXCursorViewModel CreateAlignedCursorViewModel(IPlotAnnotationCleanUpProxy proxy, string title, LineSeries ls)
        {
            AlignedXCursor cursor = CreateAlignedXCursor(proxy, title, ls);
            return new (cursor);
        }

        public static AlignedXCursor CreateAlignedXCursor(IPlotAnnotationCleanUpProxy proxy, string title, LineSeries ls)
        {
            return new (proxy, ls, title);
        }

        public static MeasureCursorViewModel CreateMeasureCursorViewModel(IPlotAnnotationCleanUpProxy proxy, string title, LineSeries ls, IEnumerable<LineSeriesViewModel> seriesVMs)
        {
            // The measure cursor samples the models of all given series view models, while the
            // aligned cursor under it follows ls.
            MeasureCursor cursor = CreateMeasureCursor(proxy, title, ls, seriesVMs.Select(vm => vm.Model).ToArray());
            return new (cursor, seriesVMs);
        }

        public static MeasureCursor CreateMeasureCursor(IPlotAnnotationCleanUpProxy proxy, string title, LineSeries ls, LineSeries[] measSeries)
        {
            return new (proxy, CreateAlignedXCursor(proxy, title, ls), measSeries);
        }

        public static MeasureCursorPairViewModel CreateDeltaMeasureCursorViewModel(IPlotAnnotationCleanUpProxy proxy, string title, IEnumerable<LineSeriesViewModel> seriesVMs)
        {
            MeasureCursorPair cursorPair = CreateDeltaMeasureCursor(proxy, title, seriesVMs.Select(vm => vm.Model).ToArray());
            return CreateMeasureCursorPairViewModel(cursorPair, seriesVMs);
        }

        public static DeltaMeasureCursorPair CreateDeltaMeasureCursor(IPlotAnnotationCleanUpProxy proxy, string title, LineSeries[] measSeries) 
        {
            return new(proxy, measSeries, title);
        }

        public static MeasureCursorPairViewModel CreateAvgMeasureCursorViewModel(IPlotAnnotationCleanUpProxy proxy, string title, IEnumerable<LineSeriesViewModel> seriesVMs)
        {
            MeasureCursorPair cursorPair = CreateAvgMeasureCursor(proxy, title, seriesVMs.Select(vm => vm.Model).ToArray());
            return CreateMeasureCursorPairViewModel(cursorPair, seriesVMs);
        }

        public static AverageMeasureCursorPair CreateAvgMeasureCursor(IPlotAnnotationCleanUpProxy proxy, string title, LineSeries[] measSeries)
        {
            return new(proxy, measSeries, title);
        }

        private static MeasureCursorPairViewModel CreateMeasureCursorPairViewModel(MeasureCursorPair cursorPair, IEnumerable<LineSeriesViewModel> seriesVMs)
        {
            return new(cursorPair, seriesVMs);
        }

        /// <summary>
        /// The series models are extracted once and shared by every rebuilt view model. The result
        /// keeps the order of the input array.
        /// </summary>
        public static CursorBaseViewModel[] ReConfigure(CursorBaseViewModel[] viewModels, LineSeriesViewModel[] vms)
        {
            LineSeries[] lineSeries = vms.Select(vm => vm.Model).ToArray();
            return viewModels.Select(vm => ReConfigure(vm, vms, lineSeries)).ToArray();
        }

        private static CursorBaseViewModel ReConfigure(CursorBaseViewModel viewModel, LineSeriesViewModel[] vms, LineSeries[] lineSeries)
        {
            // Switch arms are tested in order, so the first type that matches decides which
            // rebuild runs. Any other view model type throws.
            return viewModel switch
            {
                MeasureCursorPairViewModel pair => ReConfigure(pair, vms, lineSeries),
                MeasureCursorViewModel measure => ReConfigure(measure, vms),
                AlignedXCursorViewModel alignedX => ReConfigure(alignedX, vms),
                CursorViewModel cursor => ReConfigure(cursor),
                _ => throw new ArgumentException("Invalid CursorBase ViewModel")
            };
        }

        private static CursorViewModel ReConfigure(CursorViewModel cursor)
        {
            CursorViewModel vm = CreateCursorViewModel(cursor.Cursor.Proxy, cursor.Cursor.Title);
            vm.Cursor.Move(cursor.Cursor.Location);
            return vm;
        }
        private static AlignedXCursorViewModel ReConfigure(AlignedXCursorViewModel alignedX, LineSeriesViewModel[] vms)
        {
            // The first series becomes the new alignment series, so vms must not be empty or
            // indexing throws.
            AlignedXCursorViewModel vm = CreateAlignedCursorViewModel(alignedX.Cursor.Proxy, alignedX.Cursor.Title, vms[0].Model);

            vm.Cursor.Move(alignedX.Cursor.Location);
            return vm;
        }
        private static MeasureCursorViewModel ReConfigure(MeasureCursorViewModel measure, LineSeriesViewModel[] vms)
        {
            // Moving through MeasCursor, rather than the inner cursor, also resamples the data
            // points at the carried-over location.
            MeasureCursorViewModel vm = CreateMeasureCursorViewModel(measure.Cursor.Proxy, measure.Cursor.Title, vms[0].Model, vms);
            vm.MeasCursor.Move(measure.Cursor.Location);
            return vm;
        }

        private static MeasureCursorPairViewModel ReConfigure(MeasureCursorPairViewModel pair, LineSeriesViewModel[] vms, LineSeries[] lineSeries)
        {
            // The pair kind is chosen from the old cursor's type, so an average pair stays an
            // average pair and a delta pair stays a delta pair.
            MeasureCursorPairViewModel vm = pair.Cursor switch
            {
                AverageMeasureCursorPair => CreateAvgMeasureCursorViewModel(pair.Cursor.Proxy, pair.Cursor.Title, vms),
                DeltaMeasureCursorPair => CreateDeltaMeasureCursorViewModel(pair.Cursor.Proxy, pair.Cursor.Title, vms),
                _ => throw new ArgumentException("Invalid Cursor Type")
            };
            (double x1, double x2) = pair.CursorPair.GetPosition();
            // Both cursor positions are copied across, which keeps the same measured span on the
            // new series.
            vm.CursorPair.Move(x1, x2);
            return vm;
        }
    }
}
