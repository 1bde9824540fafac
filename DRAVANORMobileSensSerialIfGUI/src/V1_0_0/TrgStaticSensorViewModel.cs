namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    /// <summary>
    /// View model of a recorded trigger channel with the trigger settings stored in the record.
    /// </summary>
    public class TrgStaticSensorViewModel : StaticPlotSensorViewModel
    {
        public TrgStaticSensor TrgStaticSensor => (TrgStaticSensor)StaticPlotSensor;

        public TrgStaticConfigViewModel StaticConfig { get; }

        public TrgStaticSensorViewModel(TrgStaticSensor sensor) : base(sensor)
        {
            StaticConfig = new TrgStaticConfigViewModel(sensor.TrgSensor.StaticConfig);
        }

        /// <summary>
        /// A new record brings its own trigger settings; the config view model shows them.
        /// </summary>
        public override void OnStaticConfigUpdated()
        {
            StaticConfig.Model = TrgStaticSensor.TrgSensor.StaticConfig;
        }
    }
}
