using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>EventColorDataView</c>, is a visual representation for <see cref="EventColor"/>.
    /// This class is the logic behind the <c>EventColorDataView.xaml</c>, which contains
    /// visual options for the user. These options include setting an new color
    /// and an ID for a color.
    /// Please refer to the file <c>EventColorDataView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class EventColorDataView : UserControl
    {

        /// <summary>
        /// Standard constructor that initializes EventColorDataView.
        /// </summary>
        public EventColorDataView()
        {
            // InitializeComponent loads EventColorDataView.xaml and creates its controls. Code
            // that uses the named elements must come after this call.
            InitializeComponent();

        }
    }
}
