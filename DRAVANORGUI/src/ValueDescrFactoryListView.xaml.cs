/*
 * A user control that loads its XAML and exposes two bindable dependency properties: ItemsSource,
 * a sequence of ValueDescrFactoryViewModel items, and SelectedItem, a single item. The CLR
 * properties only wrap GetValue and SetValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Interaction logic for ValueDescrFactoryListView.xaml
    /// </summary>
    public partial class ValueDescrFactoryListView : UserControl
    {
        public IEnumerable<ValueDescrFactoryViewModel> ItemsSource
        {
            get => (IEnumerable<ValueDescrFactoryViewModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ValueDescrFactoryViewModel SelectedItem
        {
            get => (ValueDescrFactoryViewModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ValueDescrFactoryListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty sequence rather than null, so the getter returns an enumerable even
        /// before anything is bound.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<ValueDescrFactoryViewModel>), typeof(ValueDescrFactoryListView),
                new PropertyMetadata(Enumerable.Empty<ValueDescrFactoryViewModel>()));

        /// <summary>
        /// Binds two-way by default, so a binding without an explicit Mode writes changes back to
        /// its source; starts as null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(ValueDescrFactoryViewModel), typeof(ValueDescrFactoryListView),
                new FrameworkPropertyMetadata(defaultValue: null, flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    }
}
