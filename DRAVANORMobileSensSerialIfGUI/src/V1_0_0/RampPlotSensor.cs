/*
 * Base for ramp plot sensors. It adds a hidden right-hand "Ramp" axis and a line series bound to
 * the data list that each subclass supplies. Add, Clear and Remove manage that axis and series in
 * a TimePlotViewModel, and IsAdded is true only while both exist.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public abstract class RampPlotSensor : PlotSensor
    {
        public readonly RampSensor RampSensor;

        protected abstract ITimeDataList DataSource { get; }

        public override ISensor Sensor => RampSensor;

        /// <summary>
        /// Yields the one series while added, otherwise an empty sequence.
        /// </summary>
        public override IEnumerable<Series> Series => IsAdded ? series!.Yield() : [];

        private LinearAxis? axis;
        private LineSeries? series;

        /// <summary>
        /// The attribute lets callers use axis and series without null checks once IsAdded is true.
        /// </summary>
        [MemberNotNullWhen(true, nameof(axis), nameof(series))]
        public bool IsAdded => axis != null && series != null;

        public bool HasData => Sensor.IsConfigured && IsAdded && DataSource?.Count > 0;

        public RampPlotSensor(ITimeSource timeSource, RampSensor sensor) : base(timeSource)
        {
            RampSensor = sensor;
        }

        public LinearAxis GetAxes() => axis!;

        public override void Add(TimePlotViewModel plotVM)
        {
            // Adding needs a configured sensor, because the axis range comes from its
            // configuration.
            if (!RampSensor.IsConfigured)
            {
                throw new Exception("Sensor not configured");
            }

            // A second Add does nothing, so the axis and series are never added twice.
            if (IsAdded)
            {
                return;
            }

            axis = new LinearAxis()
            {
                Position = AxisPosition.Right,
                Title = "Ramp",
                Unit = RampSensor.AxisUnit,
                Key = "Ramp",
                IsAxisVisible = false,
            };

            // The axis ends 10% above the configured maximum. For example, a MaxVal of 1000 gives
            // 1100.
            axis.AbsoluteMaximum = RampSensor.Config.MaxVal * 1.1;
            axis.AbsoluteMinimum = 0;
            axis.Minimum = axis.AbsoluteMinimum;
            axis.Maximum = axis.AbsoluteMaximum;
            plotVM.Add(axis);

            series = new LineSeries
            {
                Title = "Ramp(Real)",
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = axis.Key,
                CanTrackerInterpolatePoints = false,
                ItemsSource = DataSource,
            };
            series.Configure();
            plotVM.Add(new LineSeriesViewModel(series));
        }

        /// <summary>
        /// Only the data is cleared. The axis and series stay in the plot.
        /// </summary>
        public override void Clear(TimePlotViewModel plotVM)
        {
            DataSource.Clear();
        }

        /// <summary>
        /// The series and axis are removed separately, so a partial state can still be cleaned up.
        /// Afterwards a new Add is possible.
        /// </summary>
        public override void Remove(TimePlotViewModel plotVM)
        {
            if (series != null)
            {
                plotVM.Remove(series);
                series = null;
            }
            if (axis != null)
            {
                plotVM.Model.Axes.Remove(axis);
                axis = null;
            }
        }
    }
}
