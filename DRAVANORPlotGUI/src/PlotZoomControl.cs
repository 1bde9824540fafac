using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for PlotZoomControl.xaml
    /// </summary>
    public partial class PlotZoomControl : UserControl
    {
        public PlotZoomControl()
        {
            // Loads the XAML layout; this class adds no code of its own.
            InitializeComponent();
        }
    }
}
