using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// This class is the code behind of the MessageViewHeader.xaml file.
    /// </summary>
    public partial class MessageViewHeader : UserControl
    {
        /// <summary>
        /// Constructor, which initializes the component.
        /// </summary>
        public MessageViewHeader()
        {
            // Loads the XAML layout; without it the header control has no content.
            InitializeComponent();
        }
    }
}
