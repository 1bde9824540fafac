using System.Windows.Controls;

using DRAVANOR.GUI;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for EventView.xaml
    /// </summary>
    public partial class EventView : UserControl
    {
        /// <summary>
        /// Constructor of the View.
        /// </summary>
        public EventView()
        {
            // Loads the XAML markup; the elements it names are unset before this.
            InitializeComponent();
        }
    }
}
