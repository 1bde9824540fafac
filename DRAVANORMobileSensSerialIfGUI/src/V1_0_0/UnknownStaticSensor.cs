using System;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Recorded samples of a sensor whose data format is not known, kept as raw bytes per sample.
    /// </summary>
    public class UnknownStaticSensor : UnknownPlotSensor, IStaticPlotSensor
    {
        private byte[][] data = [];

        public UnknownStaticSensor(ITimeSource timeSource, UnknownSensor sensor) : base(timeSource, sensor)
        {
        }

        public bool HasData => Sensor.IsConfigured && data.Length > 0;

        public void SetData(byte[][] data)
        {
            this.data = data;
        }

        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            Sensor.ProcessStaticConfig(data);
        }

        public override void Clear(TimePlotViewModel plotVM)
        {
            data = [];
        }
    }
}
