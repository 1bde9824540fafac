using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for XYAxisSeriesControlView.xaml
    /// </summary>
    public partial class XYAxisSeriesControlView : UserControl
    {
        public XYAxisSeriesControlView()
        {
            // Loads the XAML layout; this class adds no code of its own.
            InitializeComponent();
        }
    }
}
