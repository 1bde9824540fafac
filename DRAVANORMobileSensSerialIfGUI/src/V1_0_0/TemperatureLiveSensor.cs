using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI.oxy;
using System;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Temperature plot fed one value at a time, each placed at the current tick of the tick
    /// sensor.
    /// </summary>
    public class TemperatureLiveSensor : TemperaturePlotSensor, ILivePlotSensor
    {
        private readonly TimeDataList Data;

        protected override ITimeDataList DataSource => Data;

        public IPlotTickSensor? TickSensor { get; set; }

        public TemperatureLiveSensor(ITimeSource timeSource, TemperatureSensor sensor) : base(timeSource, sensor)
        {
            Data = new TimeDataList(TimeSource);
        }

        private void UpdateData(double value)
        {
            // Values arriving before a tick sensor is attached have no time and are dropped.
            if (TickSensor != null)
            {
                Data.Add(TickSensor.TickTick, value);
            }
        }

        public void UpdateData(BinaryReader reader)
        {
            UpdateData(TemperatureSensor.GetValue(reader));
        }

        public void UpdateData(Span<byte> data)
        {
            UpdateData(TemperatureSensor.GetValue(data));
        }
    }
}
