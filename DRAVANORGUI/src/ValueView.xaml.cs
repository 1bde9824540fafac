/*
 * Code-behind for a user control that displays one ValueViewModel through the Value dependency
 * property; with no metadata given, it is null until bound.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    public partial class ValueView : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(ValueViewModel), typeof(ValueView));

        public ValueViewModel Value {
            get => (ValueViewModel)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public ValueView()
        {
            InitializeComponent();
        }
    }
}
