using System.Windows;
using System.Windows.Controls;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Template selector used to select sensor specific configuration views.
    /// </summary>
    class PlotSensorConfigTemplateSelector: DataTemplateSelector
    {
        /// <summary>
        /// Template used to select the configuration view for an ACC static
        /// sensor con the low-G range (0-16g).
        /// </summary>
        public DataTemplate AccLowStaticSensorTemplate { get; set; }

        /// <summary>
        /// Template used to select the configuration view for an ACC static
        /// sensor con the high-G range (0-200g).
        /// </summary>
        public DataTemplate AccHighStaticSensorTemplate { get; set; }

        /// <summary>
        /// Template used to select the configuration view for a trigger
        /// static sensor.
        /// </summary>
        public DataTemplate TrgStaticSensorTemplate { get; set; }

        /// <summary>
        /// Selects the appropriate sensor configuration view.
        /// </summary>
        /// <param name="item">Configuration for which a view should be
        /// selected.</param>
        /// <param name="container">Parent object that contains the view
        /// selected. </param>
        /// <returns>The Template that was selected.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Each template is only chosen when it is set; otherwise the base selector decides,
            // which may give no template.
            if (item is AccLowStaticConfigViewModel && AccLowStaticSensorTemplate != null)
            {
                return AccLowStaticSensorTemplate;
            }
            if (item is AccHighStaticConfigViewModel && AccHighStaticSensorTemplate != null)
            {
                return AccHighStaticSensorTemplate;
            }
            if (item is TrgStaticConfigViewModel && TrgStaticSensorTemplate != null)
            {
                return TrgStaticSensorTemplate;
            }

            // Items with no matching template fall through to the default WPF selection.
            return base.SelectTemplate(item, container);
        }
    }
}
