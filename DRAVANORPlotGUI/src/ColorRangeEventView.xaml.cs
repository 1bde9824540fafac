using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>ColorRangeEventView</c>, is a visual representation for <see cref="ColorRangeEvent"/>.
    ///
    /// This class is the logic behind the <c>ColorRangeEventView.xaml</c>, which contains
    /// visual options for the user. These options include setting the lineWidth,
    /// pointSize, shape, colors for a specific range, and creating a new event.
    ///
    /// Please refer to the file <c>ColorRangeEventView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class ColorRangeEventView: UserControl
    {
        /// <summary>
        /// Standard constructor that initializes ColorRangeEventView.
        /// </summary>
        public ColorRangeEventView()
        {
            // InitializeComponent builds the controls from ColorRangeEventView.xaml. It has to
            // come before any code that uses the named elements, which stay null until it runs.
            InitializeComponent();
        }

    }
}
