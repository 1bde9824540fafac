using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>MeasureCursorPairView</c>, is a visual representation for <see cref="MeasureCursor"/>.
    ///
    /// This class is the logic behind the <c>MeasureCursorPairView.xaml</c>, which contains
    /// visual options for the user. These options include setting the opacity of a cursor, its color,
    /// width, its color data and creating a new cursor.
    ///
    /// Additionally, a text can be given to a cursors which can be later displayed
    /// during data analysis with the given text of the cursor.
    /// What data is to be displayed or how should the given text be formatted can
    /// be changed at the settings.
    ///
    /// Please refer to the file <c>MeasureCursorPairView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class MeasureCursorPairView : UserControl
    {
       /// <summary>
       /// Standard constructor that initializes MeasureCursorPairView.
       /// </summary>
        public MeasureCursorPairView()
        {
            // InitializeComponent loads the markup in MeasureCursorPairView.xaml and builds its
            // controls. It must run before anything else in this constructor, because the named
            // elements stay null until it has run.
            InitializeComponent();
        }

    }
}
