using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for XYAxisSeriesColorView.xaml
    /// </summary>
    public partial class XYAxisSeriesColorView : UserControl
    {
        public XYAxisSeriesColorView()
        {
            // Loads the XAML layout; this class adds no code of its own.
            InitializeComponent();
        }
    }
}
