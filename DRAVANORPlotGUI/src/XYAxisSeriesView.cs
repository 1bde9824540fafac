using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for XYAxisSeriesView.xaml
    /// </summary>
    public partial class XYAxisSeriesView : UserControl
    {
        public XYAxisSeriesView()
        {
            // Loads the XAML layout; this class adds no code of its own.
            InitializeComponent();
        }
    }
}
