/*
 * A user control that exposes a data point view model and two unit strings, one for X and one for
 * Y, as dependency properties a parent can set or bind. Its code-behind only loads the XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for DataPointView.xaml
    /// </summary>
    public partial class DataPointView : UserControl
    {
        /// <summary>
        /// Registered with empty FrameworkPropertyMetadata, so the value starts as null and a
        /// change runs no callback.
        /// </summary>
        public static readonly DependencyProperty DataPointProperty
            = DependencyProperty.Register(nameof(DataPoint), typeof(DataPointViewModel), typeof(DataPointView),
                                          new FrameworkPropertyMetadata());
        public DataPointViewModel DataPoint
        {
            get => (DataPointViewModel)GetValue(DataPointProperty);
            set => SetValue(DataPointProperty, value);
        }

        
        /// <summary>
        /// Built like DataPointProperty, with a null default and no change callback. The string is
        /// neither parsed nor checked here.
        /// </summary>
        public static readonly DependencyProperty UnitXProperty
            = DependencyProperty.Register(nameof(UnitX), typeof(string), typeof(DataPointView),
                                          new FrameworkPropertyMetadata());
        public string UnitX
        {
            get => (string)GetValue(UnitXProperty);
            set => SetValue(UnitXProperty, value);
        }

        public static readonly DependencyProperty UnitYProperty
            = DependencyProperty.Register(nameof(UnitY), typeof(string), typeof(DataPointView),
                                          new FrameworkPropertyMetadata());
        public string UnitY
        {
            get => (string)GetValue(UnitYProperty);
            set => SetValue(UnitYProperty, value);
        }

        public DataPointView()
        {
            // Loads the layout from the matching XAML. Named elements from it cannot be used
            // before this call.
            InitializeComponent();
        }
    }
}
