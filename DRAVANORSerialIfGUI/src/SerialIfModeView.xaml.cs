using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is the code behind of the SerialIfModeView.xaml file.
    /// </summary>
    public partial class SerialIfModeView : UserControl
    {
        /// <summary>
        /// This dependency property represents the view model of the SerialIf mode.
        /// </summary>
        public static readonly DependencyProperty SerialIfModeProperty =
            DependencyProperty.Register(nameof(SerialIfMode), typeof(SerialIfModeViewModel),
                typeof(SerialIfModeView));

        /// <summary>
        /// Gets or sets the view model of the SerialIf mode.
        /// </summary>
        public SerialIfModeViewModel SerialIfMode
        {
            // Null until a mode is assigned, because the registration has no default value.
            get => (SerialIfModeViewModel)GetValue(SerialIfModeProperty);
            set => SetValue(SerialIfModeProperty, value);
        }

        /// <summary>
        /// Constructor, which initializes the component.
        /// </summary>
        public SerialIfModeView()
        {
            // Loads the XAML markup, which creates and binds the child elements; code using named
            // elements must follow this call.
            InitializeComponent();
        }
    }
}
