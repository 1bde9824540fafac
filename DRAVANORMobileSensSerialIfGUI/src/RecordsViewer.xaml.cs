using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Provides a visualization for records.
    /// </summary>
    public partial class RecordsViewer : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordsViewer"/> class.
        /// </summary>
        public RecordsViewer()
        {
            // Loads the XAML-defined layout for this control; named child elements are only
            // available after this call, so further initialization belongs below it.
            InitializeComponent();
        }
    }
}
