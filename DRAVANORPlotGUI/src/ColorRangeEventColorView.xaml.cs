using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>ColorRangeEventColorView</c>, is a visual representation for <see cref="EventColor"/>.
    ///
    /// This class is the logic behind the <c>ColorRangeEventColorView.xaml</c>, which contains
    /// visual options for the user. These options include setting the lineWidth,
    /// pointSize, shape, colors for a specific range, and creating a new event.
    ///
    /// Please refer to the file <c>ColorRangeEventColorView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class ColorRangeEventColorView : UserControl
    {
       /// <summary>
       /// Standard constructor that initializes ColorRangeEventColorView.
       /// </summary>
        public ColorRangeEventColorView()
        {
            // InitializeComponent loads ColorRangeEventColorView.xaml and creates its controls.
            // Any later setup in this constructor depends on this call running first, since the
            // named elements are null until then.
            InitializeComponent();
        }
    }
}
