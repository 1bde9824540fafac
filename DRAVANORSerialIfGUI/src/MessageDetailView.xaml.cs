using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is the code behind of the MessageDetailView.xaml file.
    /// </summary>
    public partial class MessageDetailView : UserControl
    {
        /// <summary>
        /// This dependency property represents the message view model.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(MessageViewModel), typeof(MessageDetailView));

        /// <summary>
        /// Gets or sets the message view model.
        /// </summary>
        public MessageViewModel Message
        {
            // Returns null until a message is set, because the registration supplies no default
            // value.
            get => (MessageViewModel)GetValue(MessageProperty);
            // Bindings and XAML call SetValue directly, so logic added to this setter would not
            // run for them.
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// Constructor, which initializes the component.
        /// </summary>
        public MessageDetailView()
        {
            InitializeComponent();
        }
    }
}
