using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is the code behind of the SerialIfErrorResponseDetailView.xaml file.
    /// </summary>
    public partial class SerialIfErrorResponseDetailView : UserControl
    {
        /// <summary>
        /// This dependency property represents the SerialIfErrorResponseViewModel, which is displayed in the
        /// detail view.
        /// </summary>
        public static readonly DependencyProperty SerialIfErrorResponseProperty =
            DependencyProperty.Register(nameof(SerialIfErrorResponse), typeof(SerialIfErrorResponseViewModel),
                typeof(SerialIfErrorResponseDetailView));

        /// <summary>
        /// Gets or sets the error response view model, which is displayed in the detail view.
        /// </summary>
        public SerialIfErrorResponseViewModel SerialIfErrorResponse
        {
            // Null until an error response is assigned, since the registration sets no default
            // value and no change callback.
            get => (SerialIfErrorResponseViewModel)GetValue(SerialIfErrorResponseProperty);
            set => SetValue(SerialIfErrorResponseProperty, value);
        }


        /// <summary>
        /// Constructor, which initializes the component.
        /// </summary>
        public SerialIfErrorResponseDetailView()
        {
            // Must run before any named element from the XAML is used; those fields stay null
            // until it loads the markup.
            InitializeComponent();
        }
    }
}
