/*
 * Holds one whole recorded accelerometer data set and shows it as x, y and z series, plus an
 * optional FVM series with the vector magnitude. SetData takes the sample triples, optionally
 * high-pass filters each axis, fills the three TimeDataArray containers, recomputes the FVM values
 * and keeps an unfiltered copy in the Source arrays. SetConfig reacts to a changed
 * AccPlotSensorConfig by backing up the data, clearing, switching the FVM series and replaying
 * SetData. MSVTSetConfig instead refilters the stored source copy with high-pass and low-pass
 * filters, and it relies on MSVTSetSamplingFrequency having been called first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using static DRAVANOR.IEnumerableExt;
using static DRAVANOR.Plot.GUI.settings.LineSeriesSettingsExtensions;
using static DRAVANOR.MobileSens.SerialIf.V1_0_0.ConfigExtensions;
using System.Linq;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Controls the adding and removing of data for the Acc sensor
    /// </summary>
    public class AccStaticSensor : AccPlotSensor, IStaticPlotSensor
    {

        /// <summary>
        /// Container for the x-, y- and z-data series
        ///
        /// An equivalent to <see cref="DataSource"/>.
        /// </summary>
        public (TimeDataArray, TimeDataArray, TimeDataArray) Data;

        /// <summary>
        /// The FVMSeries simply calculates the result vector from the x-, y- and z-accelerations.
        /// </summary>
        private LineSeries? FVMSeries;
        /// <summary>
        /// Filled only by SetFVMData from the values in Data, so it follows whatever filtering Data
        /// received.
        /// </summary>
        private TimeDataArray? FVMData;

        /// <summary>
        /// Stores the raw data.
        /// </summary>
        private (double, double, double)[]? raw;

        /// <summary>
        /// Stays 0 until MSVTSetSamplingFrequency is called, and it is used as 1.0 / frequency for
        /// the filter time step.
        /// </summary>
        private double SelectedRecordSampeFrequency;

        /// <summary>
        /// Unfiltered per-axis copies written by MSVTSaveSourceData. They start empty, so the copy
        /// loop in MSVTSetConfig does nothing before the first SetData.
        /// </summary>
        private double[] SourceDataX = new double[0];
        private double[] SourceDataY = new double[0];
        private double[] SourceDataZ = new double[0];
        /// <summary>
        /// Working buffers for the MSVT filters. MSVTSaveSourceData reallocates them with the same
        /// length as the source arrays, so index-wise copying between them stays in range.
        /// </summary>
        private double[] IntermediateDataX = new double[0];
        private double[] IntermediateDataZ = new double[0];
        private double[] IntermediateDataY = new double[0];

        /// <summary>
        /// <inheritdoc cref="AccLiveSensor.DataSource"/>
        /// </summary>
        protected override (ITimeDataList, ITimeDataList, ITimeDataList) DataSource
        {
            get
            {
                // The deconstruction hands the TimeDataArray containers out as ITimeDataList
                // values for the base class.
                var (x, y, z) = Data; ;
                return (x, y, z);
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<Series> Series
        {
            get
            {
                IEnumerable<Series> res = base.Series;
                // The FVM series is appended after the base series only while it exists, so
                // removing it also drops it from this list.
                if (FVMSeries != null)
                {
                    res = res.Concat(FVMSeries.Yield<Series>());
                }
                return res;
            }
        }

        /// <summary>
        /// Config of <see cref="AccStaticSensor"/>
        /// </summary>
        public AccPlotSensorConfig SensConfig { get; private set; } = AccPlotSensorConfig.Default.Clone();

        /// <summary>
        /// Whether to scale <see cref="AccLinearSensor.Axis"/> if <see
        /// cref="FVMSeries"/> is not set.
        /// </summary>
        public bool ScaleAxisToFVM { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="AccStaticSensor"/> for the given <paramref name="sensor"/>.
        ///
        /// It creates the containers <see cref="Data"/>.
        /// </summary>
        public AccStaticSensor(ITimeSource timeSource, AccSensor sensor) : base(timeSource, sensor)
        {
            Data = (new TimeDataArray(TimeSource), new TimeDataArray(TimeSource), new TimeDataArray(TimeSource));
        }


        /// <summary>
        /// Sets new data points.
        ///
        /// Requires that <see cref="AccSensor.IsConfigured"/> is set.
        ///
        /// Sets the FVM data, if set.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// When <seealso cref="AccSensor"/> is not configured.
        /// </exception>
        public void SetData((double, double, double)[] data)
        {
            if (!AccSensor.IsConfigured)
            {
                // The exception message is the sensor config's ToString text.
                throw new ObjectDisposedException(AccSensor.GetConfig().ToString());
            }

            // An empty array returns early and leaves the previously plotted data and source copy
            // unchanged.
            if (data.Length == 0)
            {
                return;
            }

            if (HPFEnabled)
            {
                // ToArray makes a new array, so raw keeps the unfiltered triples after the loop
                // below overwrites data in place. A non-null raw is what HasHPF and BackupData
                // test.
                raw = data.ToArray();

                double[] xIn = data.Select(d => d.Item1).ToArray();
                double[] yIn = data.Select(d => d.Item2).ToArray();
                double[] zIn = data.Select(d => d.Item3).ToArray();

                // Each axis is filtered separately with the config's data rate and
                // SensConfig.HPFreq as cutoff, and the three arrays are assumed to come back with
                // the input length.
                double[] xfiltered = Butterworth.ButterworthFilterOffset(xIn,
                    AccSensor.GetConfig().GetAccDataRateInUnitOfTinS(), SensConfig.HPFreq);
                double[] yfiltered = Butterworth.ButterworthFilterOffset(yIn,
                    AccSensor.GetConfig().GetAccDataRateInUnitOfTinS(), SensConfig.HPFreq);
                double[] zfiltered = Butterworth.ButterworthFilterOffset(zIn,
                    AccSensor.GetConfig().GetAccDataRateInUnitOfTinS(), SensConfig.HPFreq);

                // Writes the filtered values back into the caller's array, so the caller's array
                // holds filtered values after the call.
                for (int i = 0; i < data.Length; i++)
                {
                    data[i].Item1 = xfiltered[i];
                    data[i].Item2 = yfiltered[i];
                    data[i].Item3 = zfiltered[i];
                }
            }

            Data.Item1.Set(data.Select(vals => vals.Item1).ToArray());
            Data.Item2.Set(data.Select(vals => vals.Item2).ToArray());
            Data.Item3.Set(data.Select(vals => vals.Item3).ToArray());

            // Runs after Data is set, so with the high-pass on the FVM is the magnitude of the
            // filtered values.
            SetFVMData();
            // The source copy receives the unfiltered data, also when the high-pass is enabled.
            MSVTSaveSourceData(HPFEnabled ? raw! : data);
        }

        #region HPF

        public bool AddFVM => SensConfig.AddFVM;
        [MemberNotNullWhen(true, nameof(FVMSeries), nameof(FVMData))]
        public bool HasFVM => FVMSeries != null && FVMData != null;

        // We make all properties for the checkboxes to make initializing them with code completion possible.
        public bool AddHP => SensConfig.AddHP;
        public double HPFreq => SensConfig.HPFreq;
        /// <summary>
        /// True from a SetData call with the high-pass enabled until RemoveHPF clears raw.
        /// </summary>
        [MemberNotNullWhen(true, nameof(raw))]
        public bool HasHPF => raw != null;

        public bool HPFEnabled => AddHP;

        /// <summary>
        /// The base adds the axis series, then the FVM series is created because AddFVM is forced
        /// to true just below.
        /// </summary>
        public override void Add(TimePlotViewModel plotVM)
        {
            base.Add(plotVM);
            SensConfig.AddFVM = true; // For developing, later specified in GUI

            if (AddHP)
            {
                AddHPF(plotVM, HPFreq);
            }

            if (AddFVM)
            {
                AddFVMSeries(plotVM);
            }
        }

        /// <summary>
        /// Also restores the axis limits widened for FVM and drops the unfiltered copy.
        /// </summary>
        public override void Remove(TimePlotViewModel plotVM)
        {
            base.Remove(plotVM);
            RemoveFVMSeries(plotVM);
            RemoveHPF();
        }

        protected override void UpdateAxisRange()
        {
            // Returns early while no axis exists, so the base update and the limit writes below
            // never touch a null axis.
            if (Axis == null)
            {
                return;
            }
            base.UpdateAxisRange();
            // The limit is the magnitude of a vector with AccMax on all three axes, plus 10%. For
            // AccMax = 2, sqrt(12) ≈ 3.464 × 1.1 ≈ 3.81, so the axis is bounded to ±3.81.
            // ScaleAxisToFVM applies this widening even without an FVM series.
            if (HasFVM || ScaleAxisToFVM)
            {
                double max = CalculateFVMValue(AccSensor.AccMax, AccSensor.AccMax, AccSensor.AccMax) * 1.1;
                Axis.AbsoluteMaximum = max;
                Axis.AbsoluteMinimum = -max;
            }
        }

        private void AddFVMSeries(TimePlotViewModel plotVM)
        {
            // Does nothing before the sensor is added or when a series already exists, so repeated
            // calls never add a second FVM series.
            if (!IsAdded || HasFVM)
            {
                return;
            }

            FVMData = new TimeDataArray(TimeSource);

            FVMSeries = new LineSeries
            {
                Title = "Acc FVM",
                XAxisKey = plotVM.xAxisTime.Key,
                YAxisKey = Axis.Key,
                CanTrackerInterpolatePoints = false,
                TrackerFormatString = DefaultTrackerFormat,
                ItemsSource = FVMData,
            };
            FVMSeries.Configure();

            if (Axis != null)
            {
                UpdateAxisRange();
            }
            // Fills the new series from the data already in Data, so enabling FVM after loading
            // shows values at once.
            SetFVMData();
            plotVM.Add(new LineSeriesViewModel(FVMSeries));
        }

        /// <summary>
        /// Sets the FVM data, if <see cref="HasFVM"/>.
        ///
        /// Calculates the <see cref="CalculateFVMValue"/> for the currently
        /// stored data in <see cref="Data"/>.
        /// </summary>
        private void SetFVMData()
        {
            // A no-op when there is no FVM series or no data.
            if (!HasFVM || !HasData)
            {
                return;
            }
            // The length comes from the x container. SetData always sets all three containers from
            // the same array, so y and z have the same count.
            double[] dFVM = new double[Data.Item1.Count];
            for (int i = 0; i < dFVM.Length; i++)
            {
                dFVM[i] = CalculateFVMValue(Data.Item1[i].Value, Data.Item2[i].Value, Data.Item3[i].Value);
            }
            FVMData.Set(dFVM);
        }

        /// <summary>
        /// Calculates the FVM value <c>sqrt(x^2 + y^2 + z^2)</c>
        /// </summary>
        /// <param name="x">X-Value</param>
        /// <param name="y">Y-Value</param>
        /// <param name="z">Z-Value</param>
        /// <returns>FVM value</returns>
        public static double CalculateFVMValue(double x, double y, double z)
        {
            // Example: (3, 4, 0) gives sqrt(9 + 16 + 0) = 5.
            return Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2) + Math.Pow(z, 2));
        }

        /// <summary>
        /// After this, FVMSeries is null, so HasFVM is false even though FVMData is kept.
        /// </summary>
        public void RemoveFVMSeries(TimePlotViewModel plotVM)
        {
            if (FVMSeries != null)
            {
                plotVM.Remove(FVMSeries);

                if (Axis != null)
                {
                    // Restores the bounds and pulls the visible range inside them. If FVM widening
                    // left Maximum at 3.81 and AxisMax is 2, Maximum becomes 2.
                    Axis.AbsoluteMaximum = AxisMax;
                    if (Axis.Maximum > Axis.AbsoluteMaximum)
                    {
                        Axis.Maximum = Axis.AbsoluteMaximum;
                    }

                    Axis.AbsoluteMinimum = AxisMin;
                    if (Axis.Minimum < Axis.AbsoluteMinimum)
                    {
                        Axis.Minimum = Axis.AbsoluteMinimum;
                    }
                }

                FVMSeries = null;
            }
        }

        private void AddHPF(TimePlotViewModel plotVM, double freq)
        {

        }

        private void RemoveHPF()
        {
            // Clearing raw makes HasHPF false, so BackupData then reads the plotted values.
            if (HasHPF)
            {
                raw = null;
            }
        }

        /// <summary>
        /// Returns triples sized from the x container. It takes the unfiltered raw copy while one
        /// exists, otherwise the currently plotted values, and returns an empty array when there is
        /// no data.
        /// </summary>
        private (double, double, double)[] BackupData()
        {
            if (Data.Item1.Count == 0)
            {
                return Array.Empty<(double, double, double)>();
            }
            (double, double, double)[] data = new (double, double, double)[Data.Item1.Count];
            // This shouldn't be necessary because the Check has already been done before the backup
            // Its still here for safety
            if (HasHPF)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (raw[i].Item1, raw[i].Item2, raw[i].Item3);
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (Data.Item1[i].Value, Data.Item2[i].Value, Data.Item3[i].Value);
                }
            }

            return data;
        }

        #endregion

        #region Config

        /// <summary>
        /// Ignores the call while the sensor is unconfigured or HasToUpdate reports no change.
        /// Before the sensor is added it only stores the config. Otherwise it rebuilds the plot
        /// under the new settings.
        /// </summary>
        public void SetConfig(AccPlotSensorConfig config, TimePlotViewModel? plotVM)
        {
            AccPlotSensorConfig oldCfg = SensConfig;
            if (!Sensor.IsConfigured || !config.HasToUpdate(oldCfg))
            {
                return;
            }

            if (!IsAdded)
            {
                SensConfig = config;
                return;
            }

            if (plotVM == null)
            {
                throw new ArgumentException("Missing plot view model");
            }

            (double, double, double)[]? backup = HasData ? BackupData() : null;
            // The backup is taken before Clear and before the config swap, so it still holds the
            // data loaded under the old settings.
            Clear(plotVM);
            SensConfig = config;

            if (config.AddFVM && !oldCfg.AddFVM)
            {
                AddFVMSeries(plotVM);
                // The new FVM series' view model is looked up and passed to AddActiveSeries when
                // it is a LineSeriesViewModel.
                LineSeriesViewModel? vm = plotVM.GetSeriesViewModel(FVMSeries) as LineSeriesViewModel;
                if (vm != null)
                {
                    plotVM.AddActiveSeries(vm);
                }
            }
            else if (!config.AddFVM && oldCfg.AddFVM)
            {
                RemoveFVMSeries(plotVM);
            }

            if (config.AddHP && !oldCfg.AddHP)
            {
                AddHPF(plotVM, config.HPFreq);

            }
            else if (!config.AddHP && oldCfg.AddHP)
            {
                // Dropping raw when the high-pass is turned off makes later backups use the
                // plotted values.
                RemoveHPF();
            }

            if (backup != null)
            {
                // Replaying through SetData applies the new high-pass setting from SensConfig and
                // recomputes the FVM values.
                SetData(backup);
            }
        }

        public AccStaticConfig? StaticConfig { get; set; } = null;

        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            // After the sensor processes the bytes, the axis limits are recomputed from its
            // current state.
            AccSensor.ProcessStaticConfig(data);
            UpdateAxisRange();
        }

        #endregion

        private void MSVTSaveSourceData((double, double, double)[] data)
        {
            // An empty array keeps the previous source and intermediate arrays.
            int data_count = data.Length;
            if (data_count == 0)
            {
                return;
            }

            // The intermediate buffers are only allocated here, and MSVTSetConfig copies the
            // source values into them before filtering.
            IntermediateDataX = new double[data_count];
            IntermediateDataY = new double[data_count];
            IntermediateDataZ = new double[data_count];

            SourceDataX = data.Select(d => d.Item1).ToArray();
            SourceDataY = data.Select(d => d.Item2).ToArray();
            SourceDataZ = data.Select(d => d.Item3).ToArray();
        }

        private void MSVTHighpassFilter(double HighPassFrequency)
        {
            // Each axis is high-passed with a time step of 1 / SelectedRecordSampeFrequency; for
            // 100 Hz that is 0.01 s.
            if (AccSensor != null && AccSensor.GetConfig() != null)
            {
                IntermediateDataX = ButterworthHighPass(SourceDataX, IntermediateDataX,
                    1.0 / this.SelectedRecordSampeFrequency,
                    HighPassFrequency);
                IntermediateDataY = ButterworthHighPass(SourceDataY, IntermediateDataY,
                        1.0 / this.SelectedRecordSampeFrequency,
                        HighPassFrequency);
                IntermediateDataZ = ButterworthHighPass(SourceDataZ, IntermediateDataZ,
                        1.0 / this.SelectedRecordSampeFrequency,
                        HighPassFrequency);
            }
        }

        /// <summary>
        /// Works on the intermediate arrays, so when both filters are on, the low-pass runs on the
        /// high-passed result.
        /// </summary>
        private void MSVTLowpassFilter(double LowPassFrequency)
        {
            if (AccSensor != null && AccSensor.GetConfig() != null)
            {
                IntermediateDataX = Butterworth.ButterworthLowPass(IntermediateDataX,
                        1.0 / this.SelectedRecordSampeFrequency,
                        LowPassFrequency);
                IntermediateDataY = Butterworth.ButterworthLowPass(IntermediateDataY,
                        1.0 / this.SelectedRecordSampeFrequency,
                        LowPassFrequency);
                IntermediateDataZ = Butterworth.ButterworthLowPass(IntermediateDataZ,
                        1.0 / this.SelectedRecordSampeFrequency,
                        LowPassFrequency);

            }
        }

        /// <summary>
        /// Low-passes indata and subtracts the result from orgdata element by element, leaving the
        /// high-frequency part. Returns null when orgdata or the low-pass result is null. The loop
        /// runs over the low-pass length, so orgdata must be at least that long.
        /// </summary>
        public static double[] ButterworthHighPass(double[] orgdata, double[] indata, double deltaTimeinsec, double CutOff)
        {
            if (orgdata == null) return null;
            double[] lo = Butterworth.ButterworthLowPass(indata, deltaTimeinsec, CutOff);
            if (lo == null) return null;
            for (int i = 0; i < lo.Length; i++)
                lo[i] = orgdata[i] - lo[i];
            return lo;
        }

        public void MSVTSetSamplingFrequency(double NewSelectedRecordSampeFrequency)
        {
            this.SelectedRecordSampeFrequency = NewSelectedRecordSampeFrequency;
        }

        /// <summary>
        /// Uses the same gating as SetConfig, but rebuilds the plot from the stored source copy
        /// instead of a backup.
        /// </summary>
        public void MSVTSetConfig(AccPlotSensorConfig config, TimePlotViewModel? plotVM)
        {
            AccPlotSensorConfig oldCfg = SensConfig;
            if (!Sensor.IsConfigured || !config.HasToUpdate(oldCfg))
            {
                return;
            }

            if (!IsAdded)
            {
                SensConfig = config;
                return;
            }

            if (plotVM == null)
            {
                throw new ArgumentException("Missing plot view model");
            }

            Clear(plotVM); //Data is cleared 
            SensConfig = config;

            if (SourceDataX != null && SourceDataY != null && SourceDataZ != null) //Required due to null warning
            {
                if (IntermediateDataX != null && IntermediateDataY != null && IntermediateDataZ != null)
                {
                    // Each call restarts from the unfiltered source, so filters from earlier calls
                    // never stack.
                    for (int i = 0; i < SourceDataX.Length; i++)
                    {
                        IntermediateDataX[i] = SourceDataX[i];
                        IntermediateDataY[i] = SourceDataY[i];
                        IntermediateDataZ[i] = SourceDataZ[i];
                    }
                }

                // The high-pass runs before the low-pass, and each uses the cutoff from the new
                // SensConfig.
                if (config.AddHP)
                {
                    MSVTHighpassFilter(SensConfig.HPFreq);
                }

                if (config.AddLP)
                {
                    MSVTLowpassFilter(SensConfig.LPFreq);
                }

                if (IntermediateDataX != null && IntermediateDataY != null && IntermediateDataZ != null)
                {
                    // With no filter enabled, these are plain copies of the source values.
                    Data.Item1.Set(IntermediateDataX);
                    Data.Item2.Set(IntermediateDataY);
                    Data.Item3.Set(IntermediateDataZ);
                }
            }

            // A newly enabled FVM is created and filled by AddFVMSeries, a kept one is recomputed
            // from the new Data, and a disabled one is removed. When FVM stays off, nothing more
            // happens.
            if (config.AddFVM && !oldCfg.AddFVM)
            {
                AddFVMSeries(plotVM);
                return;
            }
            else if (config.AddFVM && oldCfg.AddFVM)
            {
                SetFVMData();
                return;
            }
            else if (!config.AddFVM && oldCfg.AddFVM)
            {
                RemoveFVMSeries(plotVM);
                return;
            }
        }

    }

}
