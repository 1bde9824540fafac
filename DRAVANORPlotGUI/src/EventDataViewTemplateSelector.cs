/*
 * Picks the data template for a point view model by its runtime type, using whichever of two
 * settable templates fits. A colour point prefers the colour template and falls back to the plain
 * one. Any other item, or a case with no usable template, goes to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    public class EventDataViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EventDataTemplate { get; set; }
        public DataTemplate EventColorDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                // This case is tested before the plain point case, so a colour point view model is
                // matched here first.
                case EventColorDataPointViewModel:
                    if (EventColorDataTemplate is not null)
                    {
                        return EventColorDataTemplate;
                    }
                    if (EventDataTemplate is not null)
                    {
                        return EventDataTemplate;
                    }
                    break;
                case EventDataPointViewModel:
                    if (EventDataTemplate is not null)
                    {
                        return EventDataTemplate;
                    }
                    break;
            }

            // This runs for unknown item types and when neither fitting template has been set.
            return base.SelectTemplate(item, container);
        }
    }
}
