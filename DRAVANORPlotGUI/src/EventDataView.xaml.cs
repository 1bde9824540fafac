using System.Windows.Controls;

using DRAVANOR.GUI;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for EventDataView.xaml
    /// </summary>
    public partial class EventDataView : UserControl
    {
        /// <summary>
        /// Constructor of the View.
        /// </summary>
        public EventDataView()
        {
            // Loads EventDataView.xaml; code that touches its named elements must come after this.
            InitializeComponent();
        }
    }
}
