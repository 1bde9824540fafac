/*
 * Chooses which of four XAML-assigned data templates renders an action view model, picking the
 * most specific view-model type and rejecting anything that is not an ActionViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    public class ActionTemplateSelector : DataTemplateSelector
    {

        public DataTemplate ActionGroupTemplate { get; set; }
        public DataTemplate ActionProgressTemplate { get; set; }
        public DataTemplate ActionCountTemplate { get; set; }
        public DataTemplate ActionTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item or any object that is not an ActionViewModel fails this match and falls
            // through to the exception below.
            if (item is ActionViewModel action)
            {
                // Tests run in order and the first match wins, so a CountActionViewModel gets
                // ActionCountTemplate, while a plain ActionViewModel reaches the generic
                // ActionTemplate.
                if(action is ActionGroupViewModel)
                {
                    return ActionGroupTemplate;
                }
                else if(action is ProgressActionViewModel)
                {
                    return ActionProgressTemplate;
                }
                else if(action is CountActionViewModel)
                {
                    return ActionCountTemplate;
                }
                else if(action is not null)
                {
                    return ActionTemplate;
                }         
            }

            throw new ArgumentException("Invalid Action ViewModel");
        }
    }
}
