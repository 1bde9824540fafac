/*
 * Code-behind for a user control that lists ValueDescrViewModel items. It exposes ItemsSource and
 * SelectedItem as dependency properties so the XAML markup and outer bindings can share them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

    
namespace DRAVANOR.GUI
{
    /// <summary>
    /// View Elements of a group of <see cref="ValueDescrViewModel"/>
    /// </summary>
    public partial class ValueDescrListView : UserControl
    {
        /// <summary>
        /// Defaults to an empty sequence, so reading ItemsSource before anything is bound returns
        /// no items instead of null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = 
            DependencyProperty.Register("ItemsSource",
                typeof(IEnumerable<ValueDescrViewModel>),
                typeof(ValueDescrListView),
                new PropertyMetadata(Enumerable.Empty<ValueDescrViewModel>())
            );

        public IEnumerable<ValueDescrViewModel> ItemsSource 
        {
            get  => (IEnumerable<ValueDescrViewModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Binds two-way by default, so a selection made in the control is written back to the
        /// bound source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = 
            DependencyProperty.Register("SelectedItem",
                typeof(ValueDescrViewModel),
                typeof(ValueDescrListView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        public ValueDescrViewModel SelectedItem 
        {
            get  => (ValueDescrViewModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ValueDescrListView() {
            InitializeComponent();
        }
    }
}
