using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is the code behind of the MessageView.xaml file.
    /// </summary>
    public partial class MessageView : UserControl
    {
        /// <summary>
        /// This dependency property represents the message view model.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(MessageViewModel), typeof(MessageView));

        /// <summary>
        /// Gets or sets the message view model.
        /// </summary>
        public MessageViewModel Message
        {
            // Returns null until a message is assigned; the registration gives no default.
            get => (MessageViewModel)GetValue(MessageProperty);
            // Keep this a plain SetValue: WPF bindings bypass the wrapper, so extra code here is
            // skipped.
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// Constructor, which initializes the component.
        /// </summary>
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
