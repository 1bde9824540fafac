using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is the code behind of the SerialIfErrorResponseView.xaml file.
    /// </summary>
    public partial class SerialIfErrorResponseView : UserControl
    {
        /// <summary>
        /// This dependency property represents the SerialIfErrorResponseViewModel, which is displayed in the
        /// command view.
        /// </summary>
        public static readonly DependencyProperty SerialIfErrorResponseProperty =
            DependencyProperty.Register(nameof(SerialIfErrorResponse), typeof(SerialIfErrorResponseViewModel),
                typeof(SerialIfErrorResponseView));

        /// <summary>
        /// Gets or sets the error response view model, which is displayed in the command view.
        /// </summary>
        public SerialIfErrorResponseViewModel SerialIfErrorResponse
        {
            // No default value is registered, so this returns null until a response is set.
            get => (SerialIfErrorResponseViewModel)GetValue(SerialIfErrorResponseProperty);
            // Bindings write through SetValue and skip this wrapper, so validation or side effects
            // must go into property metadata, not here.
            set => SetValue(SerialIfErrorResponseProperty, value);
        }
        
        /// <summary>
        /// Constructor, which initializes the component.
        /// </summary>
        public SerialIfErrorResponseView()
        {
            InitializeComponent();
        }
    }
}
