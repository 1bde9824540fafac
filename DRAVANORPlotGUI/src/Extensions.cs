/*
 * Query helpers over a plot's series view models and their OxyPlot series. They filter by Y-axis
 * key, by whether a series has points, and by line type, and they pair model series with their
 * view models. The overloads that take a plot view model return an empty sequence when its Series
 * is null; otherwise they pass the list on to the sequence overloads. Several overloads map view
 * models to their Model and hand off to model-level helpers of the same name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI.oxy;
using PlotModel = OxyPlot.PlotModel;

namespace DRAVANOR.Plot.GUI
{
    public static class Extensions
    {
        public static IEnumerable<XYAxisSeries> GetSeriesOnSameYAxis(this IEnumerable<XYAxisSeriesViewModel> serieVMs, Axis axis)
        {
            // Projects each view model to its model series and lets the model-level overload do
            // the key match.
            return serieVMs.Select(ser => ser.Model).GetSeriesOnSameYAxis(axis);
        }

        public static IEnumerable<XYAxisSeriesViewModel> GetSeriesVMsOnSameYAxis(this IEnumerable<XYAxisSeriesViewModel> serieVMs, Axis axis)
        {
            // Compares the series' YAxisKey with the axis key as strings, so two null keys also
            // match.
            return serieVMs.Where(ser => ser.Model.YAxisKey == axis.Key);
        }

        public static IEnumerable<XYAxisSeries> GetSeriesWithData(this IEnumerable<XYAxisSeriesViewModel> serieVMs)
        {
            return serieVMs.Select(ser => ser.Model).GetSeriesWithData();
        }

        public static IEnumerable<LineSeries> GetLineSeriesWithData(this IEnumerable<LineSeriesViewModel> serieVMs)
        {
            return serieVMs.Select(ser => ser.Model).GetLineSeriesWithData();
        }

        public static IEnumerable<XYAxisSeriesViewModel> GetSeriesVMsWithData(this IEnumerable<XYAxisSeriesViewModel> serieVMs)
        {
            // Keeps only view models whose HasPoints reports data; the order is unchanged.
            return serieVMs.Where(ser => ser.HasPoints());
        }

        public static IEnumerable<LineSeriesViewModel> GetLineSeriesVMsWithData(this IEnumerable<XYAxisSeriesViewModel> serieVMs)
        {
            // OfType drops every view model that is not a LineSeriesViewModel before the point
            // check.
            return serieVMs.OfType<LineSeriesViewModel>().Where(vm => vm.HasPoints());
        }

        public static IEnumerable<XYAxisSeries> GetSeriesOnSameYAxis(this TimePlotViewModel plotVM, Axis axis)
        {
            if (plotVM.Series != null)
            {
                return plotVM.Series.GetSeriesOnSameYAxis(axis);
            }

            return Enumerable.Empty<LineSeries>();
        }

        public static IEnumerable<XYAxisSeries> GetSeries(this TimePlotViewModel plotVM)
        {
            if (plotVM.Series != null)
            {
                return plotVM.Series.Select(ser => ser.Model);
            }

            return Enumerable.Empty<LineSeries>();
        }

        public static IEnumerable<XYAxisSeriesViewModel> GetSeriesVMsOnSameYAxis(this TimePlotViewModel plotVM, Axis axis)
        {
            if (plotVM.Series != null)
            {
                return plotVM.Series.GetSeriesVMsOnSameYAxis(axis);
            }

            return Enumerable.Empty<XYAxisSeriesViewModel>();
        }

        public static IEnumerable<XYAxisSeriesViewModel> GetSeriesVMs(this ITimePlotViewModel plotVM)
        {
            if (plotVM.Series != null)
            {
                return plotVM.Series;
            }

            return Enumerable.Empty<XYAxisSeriesViewModel>();
        }

        /// <summary>
        /// Lazy iterator: the view model list is built only when enumeration starts, and the
        /// results follow the order of series. A series with no matching view model is skipped.
        /// </summary>
        public static IEnumerable<TVM> GetSeriesVMs<TM, TVM>(this ITimePlotViewModel plotVM, IEnumerable<TM> series)
            where TM : XYAxisSeries
            where TVM : XYAxisSeriesViewModel
        {
            // A private copy lets matched entries be removed without touching plotVM.Series.
            List<TVM> VMs = plotVM.GetVMs<TVM>().ToList();
            foreach (TM ser in series)
            {
                // The match uses the view model's Equals against the model series, not a
                // comparison of Model references.
                int index = VMs.FindIndex(i => i.Equals(ser));

                if (index != -1)
                {
                    TVM VM = VMs[index];
                    // Removing the match means a series listed twice takes two different view
                    // models, never the same one twice.
                    VMs.RemoveAt(index);
                    yield return VM;
                }
            }
        }

        public static IEnumerable<TVM> GetVMs<TVM>(this ITimePlotViewModel plotVM) where TVM : XYAxisSeriesViewModel
        {
            return plotVM.Series.OfType<TVM>();
        }

        public static IEnumerable<XYAxisSeries> GetSeriesWithData(this ITimePlotViewModel plotVM)
        {
            if (plotVM.Series != null)
            {
                return plotVM.Series.GetSeriesWithData();
            }

            return Enumerable.Empty<XYAxisSeries>();
        }

        public static IEnumerable<LineSeries> GetLineSeriesWithData(this ITimePlotViewModel plotVM)
        {
            if (plotVM.Series != null)
            {
                // Filters by data first, then keeps only LineSeries models, so other XY series
                // types are dropped.
                return plotVM.Series.GetSeriesWithData().OfType<LineSeries>();
            }

            return Enumerable.Empty<LineSeries>();
        }

        public static IEnumerable<LineSeriesViewModel> GetLineSeriesVMsWithData(this ITimePlotViewModel plotVM)
        {
            if (plotVM.Series == null)
            {
                return Enumerable.Empty<LineSeriesViewModel>();
            }

            return plotVM.Series.GetLineSeriesVMsWithData();
        }

        public static IEnumerable<XYAxisSeriesViewModel> GetSeriesVMsWithData(this ITimePlotViewModel plotVM)
        {
            if (plotVM.Series != null)
            {
                return plotVM.Series.GetSeriesVMsWithData();
            }

            return Enumerable.Empty<XYAxisSeriesViewModel>();
        }

        /// <summary>
        /// Finds the view model whose Model is this exact series instance.
        /// </summary>
        public static TVM GetSeriesVM<TM, TVM>(this TM series, IEnumerable<TVM> serieVMs)
            where TM : XYAxisSeries where TVM : XYAxisSeriesViewModel
        {
            // First throws InvalidOperationException when no view model wraps the series.
            return serieVMs.First(vm => series == vm.Model);
        }
    }
}
