/*
 * Collects live ramp samples for plotting. Each sample is decoded by RampSensor from a
 * BinaryReader or a byte span and stored against the current tick of the attached tick sensor. It
 * also keeps the last value and the difference between the last two values.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class RampLiveSensor : RampPlotSensor, ILivePlotSensor
    {
        private readonly TimeDataList Data;

        protected override ITimeDataList DataSource => Data;

        public RampLiveSensor(ITimeSource timeSource, RampSensor sensor) : base(timeSource, sensor)
        {
            Data = new TimeDataList(TimeSource);
        }

        public IPlotTickSensor? TickSensor { get; set; }
        public ushort rampVal = 0;
        public ushort? lastTick = null;
        public ushort? rampLastVal = null;
        public uint rampValDiff = 0;

        private void UpdateData(ushort value)
        {
            // Without a TickSensor the sample is dropped and no state changes.
            if (TickSensor != null)
            {
                rampVal = value;
                if (rampLastVal != null)
                {
                    // The difference is taken from the second sample onward and wraps modulo
                    // 65536. For example, a last value of 65534 followed by 1 gives 3.
                    rampValDiff = (ushort)(rampVal - (rampLastVal ?? 0));
                }
                rampLastVal = rampVal;
                // Stores the point at the tick sensor's current tick.
                Data.Add(TickSensor.TickTick, rampVal);
            }
        }

        public void UpdateData(BinaryReader reader)
        {
            UpdateData(RampSensor.GetValue(reader));
        }

        public void UpdateData(Span<byte> data)
        {
            UpdateData(RampSensor.GetValue(data));
        }

    }
}
