/*
 * Draws a recorded trigger channel in a time plot. SetData splits each trigger and hold pair into
 * two time arrays that act as the series' item sources. Add, which needs a configured sensor,
 * creates a right-hand axis and two line series bound to those arrays, and Remove takes them off
 * the plot again. IsAdded tells whether both axis and series exist. Clear empties the data but
 * keeps the axis and series on the plot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Recorded trigger channel: the trigger value and the hold value of each sample, as two lines
    /// on a right-hand axis in m/s².
    /// </summary>
    public class TrgStaticSensor : PlotSensor, IStaticPlotSensor
    {
        public readonly TrgSensor TrgSensor;

        /// <summary>
        /// Item1 trigger, Item2 hold.
        /// </summary>
        private readonly (TimeDataArray Trg, TimeDataArray Hold) Data;

        /// <summary>
        /// Null until Add and again after Remove; Series, SettingsUpdated and HasData depend on
        /// both being set.
        /// </summary>
        private LinearAxis? axis;
        private LineSeries[]? series;

        public override ISensor Sensor => TrgSensor;

        public override IEnumerable<Series> Series => IsAdded ? series : [];

        [MemberNotNullWhen(true, nameof(axis), nameof(series))]
        public bool IsAdded => axis != null && series != null;

        /// <summary>
        /// An empty trigger array, as after Clear, makes this false even while the series are on
        /// the plot.
        /// </summary>
        public bool HasData => Sensor.IsConfigured && IsAdded && Data.Trg.Count > 0;

        public TrgStaticSensor(ITimeSource timeSource, TrgSensor sensor) : base(timeSource)
        {
            TrgSensor = sensor;
            Data = (new TimeDataArray(TimeSource), new TimeDataArray(TimeSource));
        }

        /// <summary>
        /// Both arrays are filled from the pairs in the same order, so index i of each belongs to
        /// the same sample.
        /// </summary>
        public void SetData((double Trg, double Hold)[] data)
        {
            Data.Trg.Set(data.Select(d => d.Trg).ToArray());
            Data.Hold.Set(data.Select(d => d.Hold).ToArray());
        }

        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            TrgSensor.ProcessStaticConfig(data);
        }

        public override void Add(TimePlotViewModel plotVM)
        {
            if (!TrgSensor.IsConfigured)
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
                Title = "Trigger",
                Unit = TrgSensor.AxisUnit,
                Key = "Trigger",
                IsAxisVisible = true,
            };
            // The trigger values are accelerations, so the axis spans the linked acc sensor's range
            // with 10% headroom; without an acc sensor the axis scales itself.
            if (TrgSensor.Acc is { } acc)
            {
                // For example, an AccMax of 200 fixes the axis from 0 to 220.
                axis.AbsoluteMaximum = acc.AccMax * 1.1;
                axis.AbsoluteMinimum = 0;
                axis.Minimum = axis.AbsoluteMinimum;
                axis.Maximum = axis.AbsoluteMaximum;
            }
            plotVM.Add(axis);

            series = new LineSeries[2];
            series[0] = CreateSeries(plotVM, "Trg(Raw)", Data.Trg);
            series[1] = CreateSeries(plotVM, "Trg(Hold)", Data.Hold);
        }

        /// <summary>
        /// Needs axis to be set first, because the series binds to it by key.
        /// </summary>
        private LineSeries CreateSeries(TimePlotViewModel plotVM, string title, ITimeDataList source)
        {
            var s = new LineSeries
            {
                Title = title,
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = axis!.Key,
                CanTrackerInterpolatePoints = false,
                ItemsSource = source,
            };
            s.Configure();
            plotVM.Add(new LineSeriesViewModel(s));
            return s;
        }

        public override void SettingsUpdated()
        {
            if (!IsAdded)
            {
                return;
            }
            // Only the two series are configured again; the axis is left as it is.
            foreach (var s in series)
            {
                s.Configure();
            }
        }

        public override void Clear(TimePlotViewModel plotVM)
        {
            Data.Trg.Clear();
            Data.Hold.Clear();
        }

        /// <summary>
        /// Each part is taken off the plot and nulled on its own, so Remove called twice or before
        /// Add does nothing.
        /// </summary>
        public override void Remove(TimePlotViewModel plotVM)
        {
            if (series != null)
            {
                foreach (var s in series)
                {
                    plotVM.Remove(s);
                }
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
