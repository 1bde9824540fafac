/*
 * Code-behind for a user control that shows one ValueDescrViewModel through the ValueDescr
 * dependency property. The property is registered without metadata, so it starts as null.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    public partial class ValueDescrView : UserControl
    {
        public static readonly DependencyProperty ValueDescrProperty = DependencyProperty.Register("ValueDescr", typeof(ValueDescrViewModel), typeof(ValueDescrView));

        public ValueDescrViewModel ValueDescr {
            get => (ValueDescrViewModel)GetValue(ValueDescrProperty);
            set => SetValue(ValueDescrProperty, value);
        }

        public ValueDescrView() {
            InitializeComponent();
        }
    }
}
