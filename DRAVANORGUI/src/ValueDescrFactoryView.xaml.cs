/*
 * A user control that loads its XAML and exposes one bindable dependency property,
 * ValueDescrFactory, which holds a ValueDescrFactoryViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for ValueDescrFactoryView.xaml
    /// </summary>
    public partial class ValueDescrFactoryView : UserControl
    {
        public ValueDescrFactoryViewModel ValueDescrFactory
        {
            get => (ValueDescrFactoryViewModel)GetValue(ValueDescrFactoryProperty);
            set => SetValue(ValueDescrFactoryProperty, value);
        }

        public ValueDescrFactoryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the value starts as null and bindings default to
        /// one-way.
        /// </summary>
        public static readonly DependencyProperty ValueDescrFactoryProperty =
            DependencyProperty.Register(nameof(ValueDescrFactory), typeof(ValueDescrFactoryViewModel), typeof(ValueDescrFactoryView));
    }
}
