using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// The View of the EventPlot.
    /// </summary>
    public partial class EventPlotView : UserControl
    {
        /// <summary>
        /// Constructor of the View.
        /// </summary>
        public EventPlotView()
        {
            // Creates the XAML content; any later setup must follow this call.
            InitializeComponent();
        }
    }
}
