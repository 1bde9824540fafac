/*
 * Base for temperature plot sensors. It adds a visible right-hand "Temperature" axis, sized from
 * the sensor's minimum and maximum, and a line series bound to the data list supplied by a
 * subclass. Add requires a configured sensor and does nothing if the axis and series already
 * exist. Remove takes both out of the plot, which allows a later Add. Clear only empties the data.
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
    public abstract class TemperaturePlotSensor : PlotSensor
    {
        public readonly TemperatureSensor TemperatureSensor;

        protected abstract ITimeDataList DataSource { get; }

        public override ISensor Sensor => TemperatureSensor;

        /// <summary>
        /// Returns the single series while added, or an empty sequence.
        /// </summary>
        public override IEnumerable<Series> Series => IsAdded ? series!.Yield() : [];

        private LinearAxis? axis;
        private LineSeries? series;

        [MemberNotNullWhen(true, nameof(axis), nameof(series))]
        public bool IsAdded => axis != null && series != null;

        public bool HasData => Sensor.IsConfigured && IsAdded && DataSource?.Count > 0;

        public TemperaturePlotSensor(ITimeSource timeSource, TemperatureSensor sensor) : base(timeSource)
        {
            TemperatureSensor = sensor;
        }

        public LinearAxis GetAxes() => axis!;

        public override void Add(TimePlotViewModel plotVM)
        {
            // The axis limits come from the sensor, so Add fails while it is not configured.
            if (!TemperatureSensor.IsConfigured)
            {
                throw new Exception("Sensor not configured");
            }

            // Repeated Add calls keep the existing axis and series.
            if (IsAdded)
            {
                return;
            }

            axis = new LinearAxis()
            {
                Position = AxisPosition.Right,
                Title = "Temperature",
                Unit = TemperatureSensor.AxisUnit,
                Key = "Temperature",
                IsAxisVisible = true,
            };

            // Allows minor ticks down to 0.01 units.
            axis.MinimumMinorStep = 0.01;
            axis.AbsoluteMaximum = TemperatureSensor.MaxValue * 1.1;
            // Both limits are scaled by 1.1. For example, a range of -40 to 125 becomes -44 to
            // 137.5.
            axis.AbsoluteMinimum = TemperatureSensor.MinValue * 1.1;
            axis.Minimum = axis.AbsoluteMinimum;
            axis.Maximum = axis.AbsoluteMaximum;
            plotVM.Add(axis);

            series = new LineSeries
            {
                Title = "Temperature(Real)",
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = axis.Key,
                CanTrackerInterpolatePoints = false,
                ItemsSource = DataSource,
            };
            series.Configure();
            plotVM.Add(new LineSeriesViewModel(series));
        }

        public override void Clear(TimePlotViewModel plotVM)
        {
            DataSource.Clear();
        }

        /// <summary>
        /// Each part is removed only if present and then set to null, which makes IsAdded false.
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
