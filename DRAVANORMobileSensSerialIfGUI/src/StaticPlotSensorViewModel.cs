using OxyPlot.Series;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// ViewModel of <see cref="IStaticPlotSensor"/>.
    /// </summary>
    public class StaticPlotSensorViewModel : PlotSensorViewModel
    {

        /// <summary>
        /// Underlying sensor.
        /// </summary>
        public IStaticPlotSensor StaticPlotSensor => (IStaticPlotSensor)PlotSensor;

        /// <inheritdoc />
        public StaticPlotSensorViewModel(IStaticPlotSensor model) : base(model) { }

        /// <summary>
        /// Gets called when config has been updated.
        /// </summary>
        public virtual void OnStaticConfigUpdated() { }

        /// <inheritdoc cref="IStaticPlotSensor.HasData"/>
        public bool HasData => StaticPlotSensor.HasData;
    }
}
