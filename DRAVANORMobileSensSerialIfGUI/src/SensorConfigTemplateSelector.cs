/*
 * Picks the XAML template for a sensor configuration view model. AccHigh, AccLow and Ramp config
 * view models each get their own template when one is set. A matching type whose template is unset
 * falls through to the later checks and finally to the base selector.
 */
using System.Windows.Controls;
using System.Windows;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// A TemplateSelector for the DataTemplateKey´s
    /// </summary>
    internal class SensorConfigTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// AccHigh
        /// </summary>
        public DataTemplate? AccHighSensorTemplate { get; set; }
        /// <summary>
        /// AccLow
        /// </summary>
        public DataTemplate? AccLowSensorTemplate { get; set; }
        /// <summary>
        /// Ramp-Sensor
        /// </summary>
        public DataTemplate? RampSensorTemplate { get; set; }

        /// <inheritdoc/>
        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            // The checks run in this order, so a type matching more than one check gets the first
            // template that is set.
            if (item is AccHighConfigViewModel && AccHighSensorTemplate is { })
            {
                return AccHighSensorTemplate;
            }
            if (item is AccLowConfigViewModel && AccLowSensorTemplate is { })
            {
                return AccLowSensorTemplate;
            }
            if (item is RampConfigViewModel && RampSensorTemplate is { })
            {
                return RampSensorTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
