using System;
using System.IO;
using System.Linq;
using System.Text;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Live counterpart of <see cref="RecordPlotHandler"/>: builds the live plot sensors from a
    /// sensor-stream config, feeds them the sample sets of the stream and keeps config and samples
    /// so the stream can be saved (config followed by the sample sets, as a .MobSensePlot file).
    /// A sample set holds, per sensor in descriptor order, one tag byte and the sensor's DataSize
    /// bytes, as a single sensor read does.
    /// </summary>
    public class StreamPlotHandler : ITimeRangeProvider
    {
        private readonly LivePlotViewModel plotVM;

        /// <summary>
        /// Config bytes followed by every whole sample set parsed so far.
        /// </summary>
        private readonly MemoryStream raw = new();

        private LivePlotTimeSource? timeSource;
        private ILivePlotSensor[] sensors = [];
        private IPlotTickSensor? tickSensor;
        private int sampleSize;
        private long sampleCount;

        /// <summary>
        /// Plot settings for the acceleration sensors; each acc sensor gets its own copy when the
        /// stream is created.
        /// </summary>
        public AccPlotSensorConfig? AccPlotSensorCfg { get; init; }

        public StreamPlotHandler(LivePlotViewModel plotVM)
        {
            this.plotVM = plotVM;
        }

        public bool IsCreated => timeSource != null && tickSensor != null;

        /// <summary>
        /// True once at least one sample set was parsed.
        /// </summary>
        public bool HasData => IsCreated && sampleCount > 0;

        /// <summary>
        /// Reads the sensor-stream config from the current position of <paramref name="config"/>
        /// (the stream is left right behind it) and adds the live sensors to the plot.
        /// </summary>
        public Result<IString> Create(Stream config)
        {
            Remove();

            long start = config.CanSeek ? config.Position : 0;
            var plotRes = LiveStreamFactory.CreatePlot(config);
            if (plotRes.IsError)
            {
                return Result<IString>.FromError(plotRes.Error!);
            }
            (LivePlotTimeSource ts, ILivePlotSensor[] liveSensors) = plotRes.Value;

            IPlotTickSensor? tick = liveSensors.OfType<IPlotTickSensor>().FirstOrDefault();
            if (tick == null)
            {
                return FixedStringHelpers.ToFixedResult("Sensor stream has no tick sensor");
            }

            if (config.CanSeek)
            {
                long end = config.Position;
                config.Position = start;
                byte[] cfg = new byte[end - start];
                config.ReadExactly(cfg);
                raw.Write(cfg);
            }

            ts.Axis = plotVM.xAxisTime;
            foreach (var sensor in liveSensors)
            {
                sensor.TickSensor = tick;
                if (sensor is AccLiveSensor acc)
                {
                    // The acc data rate is given in tenths of Hz.
                    acc.SampleFreq = acc.AccSensor.DataRate_Freq10thHertz / 10.0;
                    acc.SensConfig = (AccPlotSensorCfg ?? AccPlotSensorConfig.Default).Clone();
                }
            }

            timeSource = ts;
            tickSensor = tick;
            sensors = liveSensors;
            sampleSize = liveSensors.Sum(s => 1 + (int)s.Sensor.DataSize);
            sampleCount = 0;

            lock (plotVM.SyncRoot)
            {
                foreach (var sensor in sensors)
                {
                    sensor.Add(plotVM);
                }
                plotVM.Invalidate();
            }
            return Result<IString>.Ok;
        }

        /// <summary>
        /// Parses every whole sample set from the current position to the end of the stream.
        /// </summary>
        public void ParseData(Stream stream)
        {
            if (!IsCreated || sampleSize == 0)
            {
                return;
            }

            using var reader = new BinaryReader(stream, Encoding.UTF8, true);
            lock (plotVM.SyncRoot)
            {
                while (true)
                {
                    byte[] set = reader.ReadBytes(sampleSize);
                    if (set.Length < sampleSize)
                    {
                        break;
                    }
                    raw.Write(set);
                    ParseSample(set);
                }
            }
        }

        private void ParseSample(byte[] set)
        {
            int pos = 0;
            foreach (var sensor in sensors)
            {
                int size = (int)sensor.Sensor.DataSize;
                // Skips the tag byte in front of each sensor's data.
                sensor.UpdateData(set.AsSpan(pos + 1, size));
                pos += 1 + size;
            }
            sampleCount++;
        }

        /// <summary>
        /// Writes the config and all parsed sample sets.
        /// </summary>
        public void CopyTo(Stream stream)
        {
            raw.Position = 0;
            raw.CopyTo(stream);
        }

        public void SettingsUpdated()
        {
            if (timeSource != null)
            {
                // The time axis may have been replaced by the new settings.
                timeSource.Axis = plotVM.xAxisTime;
            }
            foreach (var sensor in sensors)
            {
                sensor.SettingsUpdated();
            }
        }

        public void Remove()
        {
            lock (plotVM.SyncRoot)
            {
                foreach (var sensor in sensors)
                {
                    sensor.Remove(plotVM);
                }
                plotVM.CleanUp();
            }
            sensors = [];
            tickSensor = null;
            timeSource = null;
            sampleSize = 0;
            sampleCount = 0;
            raw.SetLength(0);
        }

        private ITimeSource TimeSource => timeSource ?? throw new ObjectDisposedException(nameof(StreamPlotHandler));

        public (double, double) GetTimeRange() => (GetMinTime(), GetMaxTime());

        public double GetMinTime() => TimeSource.GetXTimeValue(0);

        public double GetMaxTime() => TimeSource.GetXTimeValue(
            (tickSensor ?? throw new ObjectDisposedException(nameof(StreamPlotHandler))).TickTick);

        public uint GetTickValue(double X) => TimeSource.GetTickValue(X);

        public double GetTickDouble(double X) => TimeSource.GetTickDouble(X);

        public double GetXTimeValue(uint Tick) => TimeSource.GetXTimeValue(Tick);

        public double FromSeconds(double seconds) => TimeSource.FromSeconds(seconds);

        public double ToSeconds(double X) => TimeSource.ToSeconds(X);
    }
}
