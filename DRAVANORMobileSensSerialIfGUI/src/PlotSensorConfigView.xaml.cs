using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Lists the pane for all available plot sensor configuration tiles.
    /// Let the user modify the configuration of each sensor.
    /// </summary>
    public partial class PlotSensorConfigView : UserControl
    {
        /// <summary>
        /// Dependency property for sensors.
        /// </summary>
        public static readonly DependencyProperty PlotSensorsProperty =
            DependencyProperty.Register(
                "PlotSensors",
                typeof(IEnumerable<StaticPlotSensorViewModel>),
                typeof(PlotSensorConfigView),
                new FrameworkPropertyMetadata(Enumerable.Empty<StaticPlotSensorViewModel>(), SensorsChangedCallback));

        /// <summary>
        /// Sensors that are plotted.
        /// </summary>
        public IEnumerable<StaticPlotSensorViewModel> PlotSensors
        {
            get => (IEnumerable<StaticPlotSensorViewModel>)GetValue(PlotSensorsProperty);
            set => SetValue(PlotSensorsProperty, value);
        }

        /// <summary>
        /// Backing field of <see cref="SensorConfigs"/>.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<object> sensorConfigs = new();

        /// <summary>
        /// List of sensor configuration views which are initialized with the sensor models.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> SensorConfigs
        {
            get => sensorConfigs;
            set => sensorConfigs = value;
        }

        /// <summary>
        /// Callback that is called when sensors have changed.
        /// </summary>
        ///
        /// <param name="d">Sensor collection.</param>
        /// <param name="e">Event description.</param>
        private static void SensorsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlotSensorConfigView)d).OnSensorsChanged();
        }

        /// <summary>
        /// Is called when sensors have changed. Fills <see cref="SensorConfigs"/> with new sensor configs.
        /// </summary>
        private void OnSensorsChanged()
        {
            // The list is rebuilt in full on every change of PlotSensors, so any earlier config
            // entries are dropped.
            SensorConfigs.Clear();
            foreach (var sensor in PlotSensors)
            {
                // Sensors without a static configuration, or of other types, get no configuration
                // tile.
                if (sensor is AccStaticSensorViewModel accSensor && accSensor.StaticConfig != null)
                {
                    SensorConfigs.Add(accSensor.StaticConfig);
                }
                else if (sensor is TrgStaticSensorViewModel trgSensor && trgSensor.StaticConfig != null)
                {
                    SensorConfigs.Add(trgSensor.StaticConfig);
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlotSensorConfigView()
        {
            InitializeComponent();
        }
    }
}
