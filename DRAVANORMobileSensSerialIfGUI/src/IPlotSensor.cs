namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Plot sensor.
    /// </summary>
    public interface IPlotSensor : IPlotElement
    {
        /// <summary>
        /// Sensor associated with this plot sensor.
        /// </summary>
        public ISensor Sensor { get; }
    }
}
