/*
 * Supplies the ramp plot with a fixed data array set in one step, and passes static configuration
 * bytes on to the RampSensor.
 */
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.Plot.GUI.oxy;
using System;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class RampStaticSensor : RampPlotSensor, IStaticPlotSensor
    {
        private readonly TimeDataArray Data;

        protected override ITimeDataList DataSource => Data;

        public RampStaticSensor(ITimeSource timeSource, RampSensor sensor) : base(timeSource, sensor)
        {
            Data = new TimeDataArray(TimeSource);
        }

        /// <summary>
        /// Replaces the plotted data with the given samples through TimeDataArray.Set.
        /// </summary>
        public void SetData(double[] data)
        {
            Data.Set(data);
        }

        public void ProcessStaticConfig(ReadOnlySpan<byte> data)
        {
            RampSensor.ProcessStaticConfig(data);
        }
    }
}
