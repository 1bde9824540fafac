using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot.Series;
using DRAVANOR.Extensions;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Plot element for the software trigger.
    /// </summary>
    public class SwTriggerPlotSensor : PlotElement
    {
        /// <summary>
        /// Standard format string used by the series.
        /// </summary>
        public const string DefaultTrackerFormat = "n{1}: {2:F3}\n{0}: {4:F3}";

        /// <summary>
        /// Software trigger configuration;
        /// </summary>
        private readonly SwTriggerConfig Config;

        /// <summary>
        /// The line series created and added to the plot, if any; otherwise
        /// null. The series will be put into Range[0] = "Vector Sum", Range[1]
        /// = "Trigger Raw", and Range[2] = "Trigger Filtered".
        /// </summary>
        private LineSeries[] series;

        /// <summary>
        /// Accelerometer sensor that is used for the trigger.
        /// </summary>
        private readonly AccStaticSensor Acc;

        /// <summary>
        /// Source of data which is to be used by the series. It is empty if the
        /// series was not yet added to a plot. <see cref="Acc"/>s vector sum
        /// will be in Item1. The software trigger raw data will be in Item2 and
        /// the filtered data is going to be in Item3.
        /// </summary>
        private (TimeDataArray, TimeDataArray, TimeDataArray) DataSource { get; }

        /// <inheritdoc/>
        public override IEnumerable<Series> Series
        {
            get
            {
                // Until Add has created the series, the plot gets no series at all rather than a
                // null sequence.
                if (!IsAdded)
                {
                    return Enumerable.Empty<Series>();
                }
                IEnumerable<Series> result = series;
                return result;
            }
        }

        /// <summary>
        /// True iff the line series was successfully created in initialization.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNullWhen(true, nameof(series))]
        public bool IsAdded => series is not null;

        /// <summary>
        /// True iff this plot currently has data associated with it.
        /// </summary>
        public bool HasData => IsAdded && DataSource.Item1.Count > 0;

        /// <summary>
        /// Creates a new plot element for the software trigger. The
        /// <paramref name="acc"/>'s data is going to be plotted against the
        /// application time provided by the <paramref name="acc"/>'s time
        /// source.
        /// </summary>
        ///
        /// <param name="acc">
        /// The accelerometer sensor for the software trigger that wrote the
        /// data.
        /// </param>
        /// <param name="config">
        /// Configuration of the trigger.
        /// </param>
        public SwTriggerPlotSensor(AccStaticSensor acc, SwTriggerConfig config) : base(acc.TimeSource)
        {
            Acc = acc;
            // The accelerometer axis is switched to the vector-sum scale because all three trigger
            // series share that axis key.
            Acc.ScaleAxisToFVM = true;
            // All three buffers share the sensor's time source so the series line up on the same
            // time axis.
            DataSource = new(new(acc.TimeSource), new(acc.TimeSource), new(acc.TimeSource));
            Config = config;
        }

        /// <summary>
        /// Adds a line series for each sensor axis including the trigger to a
        /// plot.
        /// </summary>
        ///
        /// <param name="plotVM">
        /// The main plot to add the line series to.
        /// </param>
        public override void Add(TimePlotViewModel plotVM)
        {
            // Add is idempotent: a second call does nothing. The series also need the
            // accelerometer's axis, so nothing is created while the accelerometer itself is not on
            // the plot.
            if (IsAdded || !Acc.IsAdded)
            {
                return;
            }
            series =
            [
                new()
                {
                    Title = "Vector Sum",
                    XAxisKey = plotVM.xAxisTime.Key,
                    YAxisKey = Acc.Axis.Key,
                    CanTrackerInterpolatePoints = false,
                    TrackerFormatString = DefaultTrackerFormat,
                    ItemsSource = DataSource.Item1
                },
                new()
                {
                    Title = "Trigger Raw",
                    XAxisKey = plotVM.xAxisTime.Key,
                    YAxisKey = Acc.Axis.Key,
                    CanTrackerInterpolatePoints = false,
                    TrackerFormatString = DefaultTrackerFormat,
                    ItemsSource =  DataSource.Item2
                },
                new()
                {
                    Title = "Trigger Filtered",
                    XAxisKey = plotVM.xAxisTime.Key,
                    YAxisKey = Acc.Axis.Key,
                    CanTrackerInterpolatePoints = false,
                    TrackerFormatString = DefaultTrackerFormat,
                    ItemsSource = DataSource.Item3
                }
            ];
            // Each series is configured before its view model is created, so the view model sees
            // the final settings.
            series[0].Configure();
            plotVM.Add(new LineSeriesViewModel(series[0]));
            series[1].Configure();
            plotVM.Add(new LineSeriesViewModel(series[1]));
            series[2].Configure();
            plotVM.Add(new LineSeriesViewModel(series[2]));
        }

        /// <inheritdoc/>
        public override void Clear(TimePlotViewModel plotVM)
        {
            // Only the data is cleared; the series stay on the plot and show empty until the next
            // update.
            DataSource.Item1.Clear();
            DataSource.Item2.Clear();
            DataSource.Item3.Clear();
        }

        /// <inheritdoc/>
        public override void Remove(TimePlotViewModel plotVM)
        {
            if (IsAdded)
            {
                foreach (var s in series)
                {
                    plotVM.Remove(s);
                }
                // Setting the field to null makes IsAdded false, so a later Add builds fresh
                // series.
                series = null;
            }
        }

        /// <summary>
        /// Updates the time series data for the vector sum of the
        /// accelerometer sensor's axes and for the raw and the filtered
        /// trigger.
        ///
        /// The line series are added to <paramref name="plotVM"/> if the
        /// trigger is enabled and removed from it otherwise.
        /// </summary>
        ///
        /// <exception cref="ArgumentException">
        /// If `Acc` is not already configured.
        /// </exception>
        ///
        /// <param name="plotVM">View models for each axis.</param>
        public void UpdateData(TimePlotViewModel plotVM)
        {
            // The data rate and gravity offset below come from the sensor configuration, so they
            // are required before any computation.
            if (!Acc.AccSensor.IsConfigured)
            {
                throw new ArgumentException("Acc sensor not configured");
            }
            // Add and Remove both guard themselves, so calling them on every update only changes
            // the plot when Enable flips.
            if (Config.Enable)
            {
                Add(plotVM);
            }
            else
            {
                Remove(plotVM);
                return;
            }
            // The sample count is taken from the second axis; the loop assumes all three axes hold
            // at least this many samples.
            int nSamples = Acc.Data.Item2.Count;
            double[] rawData = new double[nSamples];
            double[] avg = new double[nSamples];
            double[] avgFilt = new double[nSamples];
            List<double> lAvg = [];
            double sAvg = 0;
            List<double> lAvgFilt = [];
            double sAvgFilt = 0;
            // Window lengths in samples are floored, e.g. 50 ms at 1000 Hz gives 50 samples. A
            // window below one sample period gives 0, and the averages then divide by zero.
            uint nWindow = (uint)Math.Floor(Config.WindowMS / 1e3 * Acc.AccSensor.DataRate);
            // The level-2 hold time is converted to samples the same way, e.g. 200 ms at 1000 Hz
            // gives 200.
            uint nLvl2 = (uint)Math.Floor(Config.Lvl2WindowMS / 1e3 * Acc.AccSensor.DataRate);
            uint nLvl2Under = 0;
            bool bLvl2 = false;
            for (int i = 0; i < nSamples; i++)
            {
                // The magnitude of the three axes minus the gravity offset, so a sensor at rest
                // reads about 0.
                double fvm = Math.Sqrt(
                    Math.Pow(Acc.Data.Item1[i].Value, 2)
                    + Math.Pow(Acc.Data.Item2[i].Value, 2)
                    + Math.Pow(Acc.Data.Item3[i].Value, 2))
                    - Acc.AccSensor.DefaultGravitationalOffsetMS2;
                rawData[i] = fvm;
                // Startup-delay
                if (i == 0)
                {
                    // Before the first sample, the raw window is filled with nWindow copies of it,
                    // so the average starts at that value instead of ramping up from zero.
                    nWindow.Times(() =>
                    {
                        lAvg.Add(fvm);
                        sAvg += fvm;
                    });
                    // If the first sample is already below a threshold, the filtered window is
                    // filled with zeros and nothing is added to its sum, so the filtered
                    // average starts at 0.
                    if (fvm < Config.Lvl2 || fvm < Config.Lvl1)
                    {
                        if (fvm < Config.Lvl2)
                        {
                            // Preloading the counter to the full hold length lets level 2 engage
                            // on the next low sample instead of after a whole hold period.
                            nLvl2Under = nLvl2;
                        }
                        nWindow.Times(() =>
                        {
                            lAvgFilt.Add(0);
                        });
                    }
                    else
                    {
                        nWindow.Times(() =>
                        {
                            lAvgFilt.Add(fvm);
                            sAvgFilt += fvm;
                        });
                    }
                }
                // Running average
                double pop = lAvg.Pop();
                sAvg -= pop;
                pop = lAvgFilt.Pop();
                sAvgFilt -= pop;
                sAvg += fvm;
                lAvg.Push(fvm);
                // The average always divides by the full window length, since the list length
                // stays fixed at nWindow.
                avg[i] = sAvg / nWindow;
                // The filter decides what enters the filtered window; it must run after the oldest
                // value was removed so its sum stays consistent.
                FilterValue(fvm);
                avgFilt[i] = sAvgFilt / nWindow;
            }
            // The buffers are replaced in full each call, so every update recomputes the whole
            // history.
            DataSource.Item1.Set(rawData);
            DataSource.Item2.Set(avg);
            DataSource.Item3.Set(avgFilt);
            // ApplyFilter_LVL1
            // ApplyFilter_LVL2
            void FilterValue(double val)
            {
                if (Config.FilterLvl2)
                {
                    if (val < Config.Lvl2)
                    {
                        // Level 2 only cuts in after more than nLvl2 consecutive samples below
                        // Lvl2; any sample at or above Lvl2 resets the count.
                        if (++nLvl2Under > nLvl2)
                        {
                            // While level 2 is active, the filtered sum is forced to 0, so the
                            // filtered average is 0.
                            sAvgFilt = 0;
                            if (!bLvl2)
                            {
                                // On first activation every entry in the window is zeroed so the
                                // entries match the zero sum; when the window later refills, old
                                // entries then subtract nothing.
                                lAvgFilt.Set(0);
                                bLvl2 = true;
                            }
                            lAvgFilt.Push(0);
                            return;
                        }
                    }
                    else
                    {
                        bLvl2 = false;
                        nLvl2Under = 0;
                    }
                }
                // Level 1 drops samples at or below Lvl1 by pushing 0, which keeps the window
                // length but adds nothing to the sum.
                if (Config.FilterLvl1 && val <= Config.Lvl1)
                {
                    lAvgFilt.Push(0);
                }
                else
                {
                    sAvgFilt += val;
                    lAvgFilt.Push(val);
                }
            }
        }
    }
}
