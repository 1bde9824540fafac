using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// This UserControl, <c>AlignedXCursorView</c>, is a visual representation for
    /// <see cref="AlignedXCursor"/>.
    ///
    /// This class is the logic behind the <c>AlignedXCursorView.xaml</c>, which
    /// contains visual options for the user. These options include setting the opacity
    /// of a cursor, its color, width, its color data and creating a new cursor.
    ///
    /// Additionally, a text can be given to a cursors which can be later displayed
    /// during data analysis with the given text of the cursor.
    /// What data is to be displayed or how should the given text be formatted can
    /// be changed at the settings.
    ///
    /// Please refer to the file <c>AlignedXCursorView.xaml</c> for an explanation
    /// of its visual representation.

    /// </summary>
    public partial class AlignedXCursorView : UserControl
    {
       /// <summary>
       /// Standard constructor that initializes AlignedXCursorView.
       /// </summary>
        public AlignedXCursorView()
        {
            // InitializeComponent builds the controls described in AlignedXCursorView.xaml. Any
            // code added to this constructor has to come after this call, or it will find the
            // named elements still null.
            InitializeComponent();
        }

    }
}
