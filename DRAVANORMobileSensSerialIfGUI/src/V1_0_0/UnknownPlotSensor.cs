using System.Collections.Generic;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// Plot element of a sensor whose data format is not known: its bytes are taken along, but
    /// nothing is drawn.
    /// </summary>
    public class UnknownPlotSensor : PlotSensor
    {
        private readonly UnknownSensor unknownSensor;

        public override UnknownSensor Sensor => unknownSensor;

        public override IEnumerable<Series> Series => [];

        public UnknownPlotSensor(ITimeSource timeSource, UnknownSensor sensor) : base(timeSource)
        {
            unknownSensor = sensor;
        }

        public override void Add(TimePlotViewModel plotVM)
        {
        }

        public override void Remove(TimePlotViewModel plotVM)
        {
        }

        public override void Clear(TimePlotViewModel plotVM)
        {
        }
    }
}
