using OxyPlot.Series;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// ViewModel of a plot sensor.
    /// </summary>
    public class PlotSensorViewModel : ViewModelBase<IPlotSensor>
    {
        /// <summary>
        /// Underlying sensor.
        /// </summary>
        public SensorViewModel Sensor { get; }

        /// <summary>
        /// Underlying plot sensor.
        /// </summary>
        public IPlotSensor PlotSensor => Model;

        /// <inheritdoc />
        public PlotSensorViewModel(IPlotSensor model) : base(model)
        {
            // The sensor view model is created once, so the model's Sensor must not be null when
            // this runs.
            Sensor = new SensorViewModel(model.Sensor);
        }
    }
}
