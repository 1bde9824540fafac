/*
 * Wraps an AccStaticSensor for the UI and chooses the static-configuration view model that matches
 * the kind of accelerometer it holds (low- or high-range). When the sensor's static configuration
 * is updated, the matching configuration object is handed to that view model's Model setter so its
 * bound values refresh.
 */
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public class AccStaticSensorViewModel : StaticPlotSensorViewModel
    {
        public AccStaticSensor AccStaticSensor => (AccStaticSensor)StaticPlotSensor;

        public AccStaticSensorViewModel(AccStaticSensor sensor) : base(sensor)
        {
            // Picks the view model by the concrete type of AccSensor. The StaticConfig property
            // type lets views bind to either kind.
            if(sensor.AccSensor is AccLowSensor && sensor.AccSensor is AccLowSensor lowSensor)
            {
                _StaticConfig = new AccLowStaticConfigViewModel(lowSensor.StaticConfig);
            }
            else if (sensor.AccSensor is AccHighSensor && sensor.AccSensor is AccHighSensor highSensor)
            {
                _StaticConfig = new AccHighStaticConfigViewModel(highSensor.StaticConfig);
            }
            else
            {
                // Any other AccSensor type, including null, stops construction with an
                // IOException.
                throw new System.IO.IOException("No valid Acc-Sensor");
            }
        }

        private AccStaticConfigViewModel _StaticConfig;
        public AccStaticConfigViewModel StaticConfig
        {
            get => _StaticConfig;
            set => SetProperty(ref _StaticConfig, value);
        }

        public override void OnStaticConfigUpdated()
        {
            UpdateStaticConfig();
        }

        public void UpdateStaticConfig()
        {
            // Checks the sensor type again on each update and passes the matching StaticConfig. A
            // type that does not match the view model is ignored by its Model setter.
            if (this.AccStaticSensor.AccSensor is AccLowSensor && this.AccStaticSensor.AccSensor is AccLowSensor lowSensor)
            {
                _StaticConfig.Model = lowSensor.StaticConfig;
            }
            else if (this.AccStaticSensor.AccSensor is AccHighSensor && this.AccStaticSensor.AccSensor is AccHighSensor highSensor)
            {
                _StaticConfig.Model = highSensor.StaticConfig;
            }
            else
            {
                throw new System.IO.IOException("No valid Acc-Sensor");
            }
        }
    }
}
