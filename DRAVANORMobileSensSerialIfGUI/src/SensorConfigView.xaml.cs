/*
 * Shows configuration view models for a set of sensors. Whenever the Sensors dependency property
 * changes, SensorConfigs is cleared and refilled with one view model per AccLow or AccHigh sensor
 * whose Config has the matching type; other sensors get no entry. SensorConfigs is an
 * ObservableCollection, so an items control bound to it follows the Clear and Add calls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using DRAVANOR.MobileSens.SerialIf.V1_0_0;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaktionslogik für SensorConfigView.xaml
    /// </summary>
    public partial class SensorConfigView : UserControl
    {
        /// <summary>
        /// Defaults to an empty array, so an unset property yields no configs.
        /// </summary>
        public static readonly DependencyProperty SensorsProperty =
            DependencyProperty.Register(nameof(Sensors), typeof(IEnumerable<ISensor>), typeof(SensorConfigView),
            new FrameworkPropertyMetadata(Array.Empty<ISensor>(), SensorsChangedCallback));

        public IEnumerable<ISensor> Sensors
        {
            get => (IEnumerable<ISensor>)GetValue(SensorsProperty);
            set => SetValue(SensorsProperty, value);
        }

        public ObservableCollection<object> SensorConfigs
        {
            get
            {
                return sensorConfigs;
            }
            set
            {
                sensorConfigs = value;
            }
        }
        private ObservableCollection<object> sensorConfigs = new ObservableCollection<object>();

        private static void SensorsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SensorConfigView)d).OnSensorsChanged();
        }
        /// <summary>
        /// Runs on each value change of Sensors. The collection is rebuilt from scratch, so old
        /// view models are dropped rather than updated.
        /// </summary>
        private void OnSensorsChanged()
        {
            SensorConfigs.Clear();
            foreach (var sensor in Sensors)
            {
                // A sensor whose Config is null or of another type is skipped. The continue keeps
                // a sensor from being tested twice.
                if (sensor is AccLowSensor && ((AccLowSensor)sensor).Config is AccLowConfig conf)
                {
                    SensorConfigs.Add(new AccLowConfigViewModel(conf));
                    continue;
                }
                if (sensor is AccHighSensor && ((AccHighSensor)sensor).Config is AccHighConfig conf2)
                {
                    SensorConfigs.Add(new AccHighConfigViewModel(conf2));
                    continue;
                }
            }
        }

        public SensorConfigView()
        {
            InitializeComponent();
        }
    }
}
