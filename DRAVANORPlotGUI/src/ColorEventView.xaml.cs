using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>ColorEventView</c>, is a visual representation for <see cref="ColorEvent"/>.
    ///
    /// This class is the logic behind the <c>ColorEventView.xaml</c>, which contains
    /// visual options for the user. These options include setting the lineWidth,
    /// pointSize, shape, color, and creating a new event.
    ///
    /// Please refer to the file <c>ColorEventView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class ColorEventView: UserControl
    {
       /// <summary>
       /// Standard constructor that initializes ColorEventView.
       /// </summary>
        public ColorEventView() 
        {
            // InitializeComponent builds the controls from ColorEventView.xaml. Code placed before
            // this call would find the named elements still null.
            InitializeComponent();
        }
    }
}
