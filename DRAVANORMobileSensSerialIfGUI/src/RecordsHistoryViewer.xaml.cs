using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Provides a visualization for the records history.
    /// </summary>
    public partial class RecordsHistoryViewer : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordsHistoryViewer"/> class.
        /// </summary>
        public RecordsHistoryViewer()
        {
            // Builds the visual tree declared in the XAML markup; child elements named there stay
            // null until this call returns, so any setup touching them must follow it.
            InitializeComponent();
        }
    }
}
