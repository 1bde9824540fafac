using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI;
using static DRAVANOR.IEnumerableExt;
using static DRAVANOR.Plot.GUI.settings.LineSeriesSettingsExtensions;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Controls the adding and removing of data for the Acc Live sensor
    /// </summary>
    public partial class AccLiveSensor : AccPlotSensor, ILivePlotSensor
    {

        /// <summary>
        /// Container for the x-, y- and z-data series
        ///
        /// Only visible to the <see cref="AccLiveSensor"/> since it has no data at
        /// creation-time, which causes a exception.
        ///
        /// An equivalent to <see cref="DataSource"/>.
        /// </summary>
        private (TimeDataList, TimeDataList, TimeDataList) Data;

        /// <summary>
        /// The FVMSeries simply calculates the result vector from the x-, y- and z-accelerations.
        /// </summary>
        private LineSeries? FVMSeries;
        private TimeDataList? FVMData;

        /// <summary>
        /// <inheritdoc cref="AccLiveSensor.DataSource"/>
        /// </summary>
        protected override (ITimeDataList, ITimeDataList, ITimeDataList) DataSource
        {
            get
            {
                (TimeDataList x, TimeDataList y, TimeDataList z) = Data;
                return (x, y, z);
            }
        }

        /// <summary>
        /// Config of <see cref="AccLiveSensor"/>
        ///
        /// Start value: <see cref="AccPlotSensorConfig.Default"/>
        /// </summary>
        public AccPlotSensorConfig SensConfig { get; set; } = AccPlotSensorConfig.Default.Clone();

        /// <summary>
        /// Creates a new instance of <see cref="AccLiveSensor"/> for the given <paramref name="sensor"/>.
        ///
        /// It creates the containers <see cref="Data"/>.
        /// </summary>
        public AccLiveSensor(ITimeSource timeSource, AccSensor sensor) : base(timeSource, sensor)
        {
            // The lists start empty; points are added per tick as live data arrives.
            Data = (new TimeDataList(TimeSource), new TimeDataList(TimeSource), new TimeDataList(TimeSource));
        }

        #region Filter

        /// <summary>
        /// The filter data for incoming data in <see
        /// cref="AccLiveSensor.UpdateData(uint, double, double, double)"/>.
        /// </summary>
        private (FilterData, FilterData, FilterData)? HPF;

        /// <summary>The sensor that provides the current tick.</summary>
        public IPlotTickSensor? TickSensor { get; set; }

        /// <summary>
        /// The sampling frequency that <see cref="TickSensor"/> should be 
        /// sampled with.
        ///
        /// Required for high-pass data precessing.
        /// </summary>
        public double? SampleFreq { get; set; }

        /// <summary>
        /// Throws a <see cref="InvalidOperationException"/> when <see
        /// cref="TickSensor"/> or <seealso cref="SampleFreq"/> not set.
        /// </summary>
        [MemberNotNull(nameof(TickSensor), nameof(SampleFreq))]
        public void ThrowIfNotConfigured()
        {
            if (TickSensor == null)
            {
                throw new InvalidOperationException("TickSensor not set");
            }
            // Without a sample rate the filter coefficients cannot be computed.
            if (!SampleFreq.HasValue) // Missing filter frequency - no point in filtering
            {
                throw new InvalidOperationException("Sample Freq not set");
            }
        }

        [MemberNotNullWhen(true, nameof(FVMSeries), nameof(FVMData))]
        private bool HasFVM => FVMSeries != null && FVMData != null;

        [MemberNotNull(nameof(HPF))]
        private void CreateHPF()
        {
            HPF = CreateFilterData();
        }

        private (FilterData, FilterData, FilterData) CreateFilterData()
        {
            // Each axis gets its own filter instance because the filter state is per signal.
            return (FilterData.Create(SampleFreq!.Value, SensConfig.HPFreq),
                FilterData.Create(SampleFreq!.Value, SensConfig.HPFreq),
                FilterData.Create(SampleFreq!.Value, SensConfig.HPFreq));
        }

        #endregion

        /// <inheritdoc/>
        public override void Add(TimePlotViewModel plotVM)
        {
            // The check runs first, so a sensor that is not configured throws before anything is
            // added to the plot.
            ThrowIfNotConfigured();
            base.Add(plotVM);
            SensConfig.AddFVM = true; // For developing, later specified in GUI

            if (SensConfig.AddFVM)
            {
                FVMData = new TimeDataList(TimeSource);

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

                // The axis is widened before the series is added, so the magnitude fits within the
                // limits.
                UpdateAxisRange();
                plotVM.Add(new LineSeriesViewModel(FVMSeries));
            }

            if (SensConfig.AddHP)
            {
                // The filter is built after the FVM setup, using the current SampleFreq and
                // HPFreq.
                CreateHPF();
            }
        }

        public override void Remove(TimePlotViewModel plotVM)
        {
            base.Remove(plotVM);
            if (HasFVM)
            {
                plotVM.Remove(FVMSeries);
                FVMSeries = null;
                FVMData = null;
            }
            if (HasHPF)
            {
                HPF = null;
            }
        }

        public override void Clear(TimePlotViewModel plotVM)
        {
            base.Clear(plotVM);
            if (HasFVM)
            {
                FVMData.Clear();
            }
            if(HasHPF)
            {
                // New filter instances drop the state of earlier samples, so cleared data starts
                // without a transient carried over.
                CreateHPF();
            }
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
            return Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2) + Math.Pow(z, 2));
        }

        protected override void UpdateAxisRange()
        {
            base.UpdateAxisRange();

            if (HasFVM)
            {
                // The same symmetric limit as in the static sensor: magnitude at full scale on all
                // axes plus 10 %.
                double max = CalculateFVMValue(AccSensor.AccMax, AccSensor.AccMax, AccSensor.AccMax) * 1.1;
                Axis.AbsoluteMaximum = max;
                Axis.AbsoluteMinimum = -max;
            }
        }

        #region Data

        private void UpdateData(uint tick, double x, double y, double z)
        {
            if (HasHPF) // HPF Data Manipulation
            {
                // Each sample is filtered before it is stored and before the FVM, so the magnitude
                // uses the high-passed values.
                x = HPF!.Value.Item1.CalcFiltered(x);
                y = HPF!.Value.Item2.CalcFiltered(y);
                z = HPF!.Value.Item3.CalcFiltered(z);
            }

            Data.Item1.Add(tick, x);
            Data.Item2.Add(tick, y);
            Data.Item3.Add(tick, z);

            if (HasFVM)
            {
                FVMData.Add(tick, CalculateFVMValue(x, y, z));
            }
        }

        private void UpdateData(double x, double y, double z)
        {
            // The tick is read when each sample arrives, so all three axes and the FVM share it.
            UpdateData((TickSensor ?? throw new Exception("Missing tick sensor")).TickTick, x, y, z);
        }

        private void UpdateData((double, double, double) p)
        {
            UpdateData(p.Item1, p.Item2, p.Item3);
        }

        /// <summary>
        /// <inheritdoc cref="ILivePlotSensor.UpdateData(BinaryReader)" path="/summary/node()"/>
        ///
        /// Adds the data at the tick <see cref="TickSensor"/> sets.
        /// </summary>
        public void UpdateData(BinaryReader reader)
        {
            // Samples that arrive before a tick sensor or series is set are dropped without being
            // read.
            if (TickSensor != null && series != null)
            {
                UpdateData(AccSensor.GetValue(reader));
            }
        }

        /// <summary>
        /// <inheritdoc cref="ILivePlotSensor.UpdateData(BinaryReader)" path="/summary/node()"/>
        ///
        /// Adds the data at the tick <see cref="TickSensor"/> sets.
        /// </summary>
        public void UpdateData(Span<byte> data)
        {
            if (TickSensor != null && series != null)
            {
                UpdateData(AccSensor.GetValue(data));
            }
        }

        #endregion

        public LineSeries? GetFVMSeries()
        {
            return FVMSeries;
        }

        internal readonly struct FilterData : ICloneable<FilterData>
        {
            private readonly FilterButterworth Filter;

            private FilterData(FilterButterworth filter)
            {
                Filter = filter;
            }

            public static FilterData Create(double SampleFreq, double cutOffFreq)
            {
                // Only a low-pass is created; CalcFiltered turns it into a high-pass by
                // subtracting.
                return new(FilterButterworth.LowPass(cutOffFreq, SampleFreq));
            }

            private static FilterData Create(FilterButterworth filter)
            {
                return new(filter);
            }

            public FilterData Clone() => Create(Filter.Clone());

            public double CalcFiltered(double @in)
            {
                double fout = Butterworth.CalcFiltered(Filter, @in); // filter version I
                // Input minus its low-passed part gives the high-pass output.
                return @in - fout;
            }
        }
    }
}
