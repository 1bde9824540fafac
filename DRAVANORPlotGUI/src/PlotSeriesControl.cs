/*
 * A user control that lists series view models and keeps one of them selected. When the selection
 * changes, the old series gets DeSelect, the new one gets Select, and the affected plot is redrawn
 * so the changed stroke shows. SelectedSeries binds two-way by default, so a pick made inside the
 * control flows back to the bound source.
 */
using OxyPlot;
using DRAVANOR.GUI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for PlotSeriesControl.xaml
    /// </summary>
    public partial class PlotSeriesControl : UserControl
    {
        /// <summary>
        /// Defaults to a shared empty sequence, so the control has something to enumerate before
        /// any source is bound.
        /// </summary>
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series),
                                        typeof(IEnumerable<XYAxisSeriesViewModel>), typeof(PlotSeriesControl),
                                        new FrameworkPropertyMetadata(Enumerable.Empty<XYAxisSeriesViewModel>()));
        public IEnumerable<XYAxisSeriesViewModel> Series
        {
            get { return (IEnumerable<XYAxisSeriesViewModel>)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        public static readonly DependencyProperty SelectedSeriesProperty =
            DependencyProperty.Register(nameof(SelectedSeries), typeof(XYAxisSeriesViewModel),
                                        typeof(PlotSeriesControl),
                                        new FrameworkPropertyMetadata
                                        {
                                            DefaultValue = null,
                                            PropertyChangedCallback = SelectedSeriesChanged,
                                            BindsTwoWayByDefault = true,
                                        });
        public XYAxisSeriesViewModel SelectedSeries
        {
            get { return (XYAxisSeriesViewModel)GetValue(SelectedSeriesProperty); }
            set { SetValue(SelectedSeriesProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, which keeps each series' Select and
        /// DeSelect paired. Only one plot is invalidated: if the old and new series belong to
        /// different plot models, the new one's is redrawn. Clearing the selection to null still
        /// redraws the old one's plot. Passing false redraws without updating the series data.
        /// </summary>
        private static void SelectedSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlotModel refreshModel = null;
            if (e.OldValue is XYAxisSeriesViewModel old)
            {
                old.DeSelect();
                refreshModel = old.Model.PlotModel;
            }

            if (e.NewValue is XYAxisSeriesViewModel newValue)
            {
                newValue.Select();
                refreshModel = newValue.Model.PlotModel;
            }

            refreshModel?.InvalidatePlot(false);
        }

        public PlotSeriesControl()
        {
            InitializeComponent();
        }
    }
}
