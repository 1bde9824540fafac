using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for PlotControlView.xaml
    /// </summary>
    public partial class PlotControlView : UserControl
    {
        public PlotControlView()
        {
            // Loads the XAML layout; this class adds no code of its own.
            InitializeComponent();
        }
    }
}
