/*
 * Builds OxyPlot models for event points: a time axis, a value axis and a scatter series bound to
 * the data source. The colour subclasses add a category or range colour axis. Setup must run
 * before anything else, because until then the view and focus methods return without doing
 * anything. ResetZoom fits both axes to the data source's first and last times and its minimum and
 * maximum values, with padding. FocusData pans to a point and keeps a single dashed vertical
 * marker there.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace DRAVANOR.Plot.GUI
{
    public abstract class EventModelBase
    {
        /// <summary>
        /// Tracker text shows the time with milliseconds and a Z suffix, then a colon and the
        /// value, then the message on a new line.
        /// </summary>
        public static readonly string Format = $"{{DateTime:yyyy-MM-ddTHH:mm:ss.fffZ}}:{{Value}}{Environment.NewLine}{{Message}}";
        public abstract EventDataSourceBase DataSourceBase { get; }

        /// <summary>
        /// The focused point
        /// </summary>
        public LineAnnotation? FocusedAnn = null;

        public EventModelBase()
        {
            PlotModel = new PlotModel();
        }

        [MemberNotNull(nameof(xAxis), nameof(yAxis), nameof(Series))]
        public virtual void Setup()
        {
            xAxis = new DateTimeAxis()
            {
                Position = AxisPosition.Bottom,
                Title = "Time",
                Key = "Time",
            };
            PlotModel.Axes.Add(xAxis);


            // Zoom and pan are disabled on this axis, so only the time axis moves.
            yAxis = new LinearAxis()
            {
                Position = AxisPosition.Left,
                Title = "Value",
                Key = "Value",
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };
            // The data source title replaces the "Value" title set above.
            yAxis.Title = DataSourceBase.Title;
            PlotModel.Axes.Add(yAxis);

            Series = new ScatterSeries();
            Series.TrackerFormatString = EventModelBase.Format;
            Series.XAxisKey = xAxis.Key;
            Series.YAxisKey = yAxis.Key;
            // The items come from the data source itself. Each subclass sets Mapping after this
            // base Setup.
            Series.ItemsSource = DataSourceBase;

            PlotModel.Series.Add(Series);

            // ResetZoom works here only because the axes and the series exist at this point.
            ResetZoom();
        }

        [MemberNotNullWhen(true, nameof(xAxis), nameof(yAxis), nameof(Series))]
        private bool IsValid
            => xAxis is not null && yAxis is not null && Series is not null;

        public PlotModel PlotModel { get; }
        protected DateTimeAxis? xAxis { get; private set; }
        protected LinearAxis? yAxis { get; private set; }
        protected ScatterSeries? Series { get; private set; }

        public void SetView(DateTime begin, DateTime end)
        {
            if (!IsValid)
            {
                return;
            }

            // The padding is 1% of the span on each side. For a span of 100 days that is 1 day on
            // each side. Equal begin and end use half an hour instead, so the range never
            // collapses.
            var beginnDt = DateTimeAxis.ToDouble(begin);
            var endDt = DateTimeAxis.ToDouble(end);
            var diff = endDt - beginnDt;
            double xPadding;
            if (diff == 0)
            {
                xPadding = TimeSpan.FromHours(0.5).TotalDays;
            }
            else
            {
                xPadding = diff * 0.01; // 1% padding
            }
            xAxis.AbsoluteMinimum = beginnDt - xPadding;
            xAxis.AbsoluteMaximum = endDt + xPadding;
        }
        public void SetView(double min, double max)
        {
            if (!IsValid)
            {
                return;
            }

            // For example, min 2 and max 12 give a padding of 3 and the range [-1,15]. A bound
            // that is exactly 0 is not padded, so min 0 and max 12 give [0,15].
            var diff = max - min;
            double yPadding;
            if (diff == 0)
            {
                yPadding = 0.5;
            }
            else
            {
                yPadding = diff * 0.3; // 30% padding
            }

            if (min == 0)
            {
                yAxis.AbsoluteMinimum = 0;
            }
            else
            {
                yAxis.AbsoluteMinimum = min - yPadding;
            }

            if (max == 0)
            {
                yAxis.AbsoluteMaximum = 0;
            }
            else
            {
                yAxis.AbsoluteMaximum = max + yPadding;
            }
        }
        public void SetView(DateTime begin, DateTime end, double min, double max)
        {
            if (!IsValid)
            {
                return;
            }
            SetView(begin, end);
            SetView(min, max);
        }

        public void FocusData(EventDataPoint point)
        {
            if (!IsValid)
            {
                return;
            }
            // After the reset, the span between Minimum and Maximum is the full range that
            // ResetZoom set. Half of that span is passed to PanTo along with the point's time.
            xAxis.Reset();

            var diffX = (xAxis.Maximum - xAxis.Minimum) / 2;
            var posX = DateTimeAxis.ToDouble(point.DateTime);

            xAxis.PanTo(posX, diffX);

            if (FocusedAnn != null)
            {
                PlotModel.Annotations.Remove(FocusedAnn);
            }

            FocusedAnn = new LineAnnotation()
            {
                Type = LineAnnotationType.Vertical,
                X = posX,
                Color = Series.ColorAxis?.GetColor(0) ?? System.Windows.Media.Colors.Green.ToOxyColor(),
                LineStyle = LineStyle.DashDashDot,
                XAxisKey = xAxis.Key,
                YAxisKey = yAxis.Key,
            };
            PlotModel.Annotations.Add(FocusedAnn);
            // The argument false redraws the plot without reading the data again.
            PlotModel.InvalidatePlot(false);
        }

        public void ResetZoom()
        {
            if (!IsValid)
            {
                return;
            }

            SetView(DataSourceBase.First, DataSourceBase.Last, DataSourceBase.Min, DataSourceBase.Max);


            // The limits are copied to Minimum and Maximum before Reset, so the view shows the
            // whole padded range.
            yAxis.Minimum = yAxis.AbsoluteMinimum;
            yAxis.Maximum = yAxis.AbsoluteMaximum;
            yAxis.Reset();
            xAxis.Minimum = xAxis.AbsoluteMinimum;
            xAxis.Maximum = xAxis.AbsoluteMaximum;
            xAxis.Reset();
        }

        public string? Title => DataSourceBase?.Title;
    }

    public class EventModel : EventModelBase
    {
        public override EventDataSourceBase DataSourceBase => DataSource;
        public EventDataSource DataSource { get; }

        public EventModel(EventDataSource dataSource)
        {
            this.DataSource = dataSource;
        }

        public override void Setup()
        {
            base.Setup();
            // Mapping can be set only after base Setup, because the series is created there.
            Series.Mapping = EventDataSourceHelpers.MapScatter;
        }

        public void SetData(EventColorDataPoint[] dp)
        {
            DataSource.SetData(dp);
            // Zoom is reset to the new data's bounds. Invalidating with updateData set to true
            // makes the series read its items again.
            ResetZoom();
            PlotModel.InvalidatePlot(updateData: true);
        }
    }

    public abstract class ColorEventModelBase : EventModelBase
    {
        public abstract ColorEventDataSourceBase ColorDataSourceBase { get; }
        public override EventDataSourceBase DataSourceBase => ColorDataSourceBase;

        public abstract IColorAxis cAxis { get; }

        public override void Setup()
        {
            base.Setup();
            // Each point's colour value becomes the scatter value that the colour axis looks up.
            Series.Mapping = EventDataSourceHelpers.MapScatterColor;
        }

        public void SetData(EventColorDataPoint[] dp)
        {
            ColorDataSourceBase.SetData(dp);
            ResetZoom();
            PlotModel.InvalidatePlot(updateData: true);
        }
    }

    public class ColorEventModel : ColorEventModelBase
    {
        public override ColorEventDataSourceBase ColorDataSourceBase => ColorDataSource;
        public ColorEventDataSource ColorDataSource { get; }

        private CategoryColorAxis cCategoryAxis { get; set; }
        public override IColorAxis cAxis => cCategoryAxis;

        public ColorEventModel(ColorEventDataSource dataSource)
        {
            this.ColorDataSource = dataSource;
        }
        public override void Setup()
        {
            base.Setup();
            // The hidden category axis takes its palette from the data source's colours, in their
            // order.
            cCategoryAxis = new CategoryColorAxis()
            {
                Key = "cAxis",
                IsAxisVisible = false,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                Palette = ColorDataSource.CreatePallette()
            };
            PlotModel.Axes.Add(cCategoryAxis);

            // The series finds this colour axis through its shared key.
            Series.ColorAxisKey = cCategoryAxis.Key;
        }
    }

    public class ColorRangeEventModel : ColorEventModelBase
    {
        public override ColorEventDataSourceBase ColorDataSourceBase => ColorRangeDataSource;
        public ColorRangeEventDataSource ColorRangeDataSource { get; }

        private RangeColorAxis cRangeAxis { get; set; }
        public override IColorAxis cAxis => cRangeAxis;

        public ColorRangeEventModel(ColorRangeEventDataSource dataSource)
        {
            this.ColorRangeDataSource = dataSource;
        }
        public override void Setup()
        {
            base.Setup();
            // The range axis is hidden and gets its bands from the data source's colour ranges
            // through AddColors.
            cRangeAxis = new RangeColorAxis()
            {
                Key = "cAxis",
                IsAxisVisible = false,
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };
            cRangeAxis.AddColors(ColorRangeDataSource);

            PlotModel.Axes.Add(cRangeAxis);
        }
    }
}
