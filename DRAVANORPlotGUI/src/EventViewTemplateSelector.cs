using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Class EventViewTemplateSelector provides functionality to select a data template based on the provided item.
    /// </summary>
    public class EventViewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the data template for a general event.
        /// </summary>
        public DataTemplate EventTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for an event involving colors.
        /// </summary>
        public DataTemplate ColorEventTemplate { get; set; }

        /// <summary>
        /// Gets or sets the data template for an event with color ranges.
        /// </summary>
        public DataTemplate ColorRangeEventTemplate { get; set; }

        /// <summary>
        /// The ColorRangeEventViewModel and ColorEventViewModel cases must be checked before
        /// EventViewModel; a view model whose template is unset falls through to the base selector.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item switch
            {
                ColorRangeEventViewModel _ when ColorRangeEventTemplate is not null => ColorRangeEventTemplate,
                ColorEventViewModel _ when ColorEventTemplate is not null => ColorEventTemplate,
                EventViewModel _ when EventTemplate is not null => EventTemplate,
                _ => base.SelectTemplate(item, container)
            };
        }
    }
}
