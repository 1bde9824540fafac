using System;
using System.Collections.Generic;
using System.IO;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;
using TickSensorModel = DRAVANOR.MobileSens.SerialIf.TickSensor;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Time base of a live stream: turns the device's 16-bit millisecond tick into a running tick
    /// count that starts at 0 with the first sample and keeps counting across the 16-bit wrap.
    /// It draws no series itself.
    /// </summary>
    public class TickLivePlotSensor : PlotSensor, IPlotTickSensor, ILivePlotSensor
    {
        public readonly TickSensorModel Tick;

        private ushort? lastRaw;

        public override ISensor Sensor => Tick;

        public override IEnumerable<Series> Series => [];

        /// <summary>
        /// The tick sensor is its own time base.
        /// </summary>
        public IPlotTickSensor TickSensor { get; set; }

        /// <summary>
        /// Ticks counted since the first sample.
        /// </summary>
        public uint TickTick { get; private set; }

        /// <summary>
        /// <see cref="TickTick"/> in seconds (one tick is one millisecond).
        /// </summary>
        public double TickS => TickTick / 1000.0;

        public TickLivePlotSensor(ITimeSource timeSource, TickSensorModel sensor) : base(timeSource)
        {
            Tick = sensor;
            TickSensor = this;
        }

        private void UpdateData(ushort raw)
        {
            if (lastRaw.HasValue)
            {
                // The cast keeps the difference in 16 bits, so a wrap from 65535 to 2 adds 3.
                TickTick += (ushort)(raw - lastRaw.Value);
            }
            lastRaw = raw;
        }

        public void UpdateData(BinaryReader reader)
        {
            UpdateData(TickSensorModel.GetRawValue(reader));
        }

        public void UpdateData(Span<byte> data)
        {
            UpdateData(TickSensorModel.GetRawValue(data));
        }

        public override void Add(TimePlotViewModel plotVM)
        {
        }

        public override void Remove(TimePlotViewModel plotVM)
        {
        }

        /// <summary>
        /// Restarts the count, so the next sample is tick 0 again.
        /// </summary>
        public override void Clear(TimePlotViewModel plotVM)
        {
            lastRaw = null;
            TickTick = 0;
        }
    }
}
