/*
 * Builds and manages one vertical OxyPlot axis and three line series (X, Y, Z) for an acceleration
 * sensor on a shared time plot. Add creates the axis, copies gridline styling from the plot's
 * first axis, sets the range, and then creates three series bound to the subclass's DataSource
 * lists. Each series is registered through its own view model. IsAdded holds only while both the
 * axis and the series array exist. SettingsUpdated restyles the series, Clear empties the data
 * lists, and Remove detaches everything and nulls both fields so Add can build them again.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.MobileSens.SerialIf.GUI.settings;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public abstract class AccPlotSensor : PlotSensor
    {
        /// <summary>
        /// OxyPlot tracker placeholders: series title, X axis title, X value, Y axis title, Y
        /// value, with both values shown to three decimals.
        /// </summary>
        public const string DefaultTrackerFormat = "{0}\n{1}: {2:F3}\n{3}: {4:F3}";

        public readonly AccSensor AccSensor;

        protected LineSeries[]? series;

        /// <summary>
        /// Data source for the LineSeries
        /// Item1 X, Item2 Y, Item3 Z
        /// </summary>
        protected abstract (ITimeDataList, ITimeDataList, ITimeDataList) DataSource { get; }

        public override ISensor Sensor => AccSensor;

        public LinearAxis? Axis { get; private set; }

        /// <summary>
        /// Yields an empty collection rather than null before Add or after Remove.
        /// </summary>
        public override IEnumerable<Series> Series => IsAdded ? series : [];

        /// <summary>
        /// Adds a 10% margin, e.g. AccMax 2.0 gives an axis limit of 2.2.
        /// </summary>
        public double AxisMax => AccSensor.AccMax * 1.1;

        public double AxisMin => AccSensor.AccMin * 1.1;

        /// <summary>
        /// Lets the compiler treat Axis and series as non-null wherever IsAdded is true.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Axis), nameof(series))]
        public bool IsAdded => Axis != null && series != null;

        /// <summary>
        /// Only the X list's count is checked, and DataSource is read only after configuration and
        /// IsAdded have passed.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DataSource))]
        public bool HasData => Sensor.IsConfigured && IsAdded && DataSource.Item1.Count > 0;

        public AccPlotSensor(ITimeSource timeSource, AccSensor sensor) : base(timeSource)
        {
            AccSensor = sensor;
        }


        public LinearAxis? GetAxes()
        {
            return Axis;
        }

        /// <summary>
        /// Does nothing before Add has created the axis.
        /// </summary>
        protected virtual void UpdateAxisRange()
        {
            if (Axis == null)
            {
                return;
            }

            // The absolute limits bound zooming and panning, and Minimum/Maximum open the view at
            // that full range.
            Axis.MinimumMinorStep = 0.001;
            Axis.AbsoluteMinimum = AxisMin;           // Calculates a lower zoom limitation
            Axis.AbsoluteMaximum = AxisMax;           // Calculates a upper zoom limitation
            Axis.Minimum = Axis.AbsoluteMinimum;      // used to initialize the Axis
            Axis.Maximum = Axis.AbsoluteMaximum;      // used to initialize the Axis
        }

        public override void Add(TimePlotViewModel plotVM)
        {
            // Throws before any axis or series exists, so a failed Add leaves no partial state.
            if (!Sensor.IsConfigured)
            {
                throw new System.Exception("Sensor not configured");
            }

            // A repeated Add returns early, so no duplicate axis or series is created.
            if (IsAdded)
            {
                return;
            }

            // Create Axis using the Accsensor Size
            Axis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = AccSensor.Name,
                Unit = AccSensor.Unit,
                StringFormat = "F3",
                Key = AccSensor.Name,
                IsAxisVisible = true,
                ExtraGridlines = new double[1],
            };

            // If the first axis is not a LinearAxis, the cast yields null and the new axis keeps
            // its default gridline style.
            var referenceAxis = plotVM.Model.Axes[0] as LinearAxis;
            if (referenceAxis != null)
            {
                Axis.MajorGridlineColor = referenceAxis.MajorGridlineColor;
                Axis.MajorGridlineStyle = referenceAxis.MajorGridlineStyle;
                Axis.MajorGridlineThickness = referenceAxis.MajorGridlineThickness;
            }

            // The range is set before the axis is handed to the plot.
            UpdateAxisRange();

            plotVM.Add(Axis);

            const int xSeriesIdx = 0;
            const int ySeriesIdx = 1;
            const int zSeriesIdx = 2;
            // Index 0, 1 and 2 hold X, Y and Z. SettingsUpdated relies on the same order.
            series = new LineSeries[3];
            series[xSeriesIdx] = new LineSeries()
            {
                Title = AccSensor.Name + " X",
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = Axis.Key,
                CanTrackerInterpolatePoints = false,
                TrackerFormatString = DefaultTrackerFormat,
                ItemsSource = DataSource.Item1,
            };
            // General styling is applied first, then the component-specific style. SettingsUpdated
            // repeats this order.
            series[xSeriesIdx].Configure();
            series[xSeriesIdx].ConfigureAccXSeries();
            plotVM.Add(new LineSeriesViewModel(series[xSeriesIdx]));

            series[ySeriesIdx] = new LineSeries()
            {
                Title = AccSensor.Name + " Y",
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = Axis.Key,
                CanTrackerInterpolatePoints = false,
                TrackerFormatString = DefaultTrackerFormat,
                ItemsSource = DataSource.Item2,
            };
            series[ySeriesIdx].Configure();
            series[ySeriesIdx].ConfigureAccYSeries();
            plotVM.Add(new LineSeriesViewModel(series[ySeriesIdx]));

            series[zSeriesIdx] = new LineSeries()
            {
                Title = AccSensor.Name + " Z",
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = Axis.Key,
                CanTrackerInterpolatePoints = false,
                TrackerFormatString = DefaultTrackerFormat,
                ItemsSource = DataSource.Item3,
            };
            series[zSeriesIdx].Configure();
            series[zSeriesIdx].ConfigureAccZSeries();
            plotVM.Add(new LineSeriesViewModel(series[zSeriesIdx]));
        }

        public override void SettingsUpdated()
        {
            if (!IsAdded)
            {
                return;
            }

            // Reapplies the styling without recreating the series or touching their data.
            series[0].Configure();
            series[0].ConfigureAccXSeries();

            series[1].Configure();
            series[1].ConfigureAccYSeries();

            series[2].Configure();
            series[2].ConfigureAccZSeries();
        }

        /// <summary>
        /// Empties the three data lists but leaves the axis and series attached.
        /// </summary>
        public override void Clear(TimePlotViewModel plotVM)
        {
            DataSource.Item1.Clear();
            DataSource.Item2.Clear();
            DataSource.Item3.Clear();
        }

        /// <summary>
        /// Runs only when both exist, detaching the series first and then the axis. Afterwards
        /// IsAdded is false.
        /// </summary>
        public override void Remove(TimePlotViewModel plotVM)
        {
            if (series != null && Axis != null)
            {
                foreach (var series1 in series)
                {
                    plotVM.Remove(series1);
                }

                series = null;

                plotVM.Model.Axes.Remove(Axis);
                Axis = null;
            }
        }
    }
}
