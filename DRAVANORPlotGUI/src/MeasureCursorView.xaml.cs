using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>MeasureCursorView</c>, is a visual representation for <see cref="MeasureCursor"/>.
    ///
    /// This class is the logic behind the <c>MeasureCursorView.xaml</c>, which contains
    /// visual options for the user. These options include setting the opacity of a cursor, its color,
    /// width, its color data and creating a new cursor.
    ///
    /// Additionally, a text can be given to a cursors which can be later displayed
    /// during data analysis with the given text of the cursor.
    /// What data is to be displayed or how should the given text be formatted can
    /// be changed at the settings.
    ///
    /// Please refer to the file <c>MeasureCursorView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class MeasureCursorView : UserControl
    {
       /// <summary>
       /// Standard constructor that initializes MeasureCursorView.
       /// </summary>
        public MeasureCursorView()
        {
            // InitializeComponent loads MeasureCursorView.xaml and creates its controls. It has to
            // stay the first call here, since the named elements and their bindings do not exist
            // until it has run.
            InitializeComponent();
        }

    }
}
