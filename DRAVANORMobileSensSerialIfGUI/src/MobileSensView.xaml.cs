using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for MobileSensView.xaml
    /// </summary>
    public partial class MobileSensView : UserControl
    {
        public MobileSensView()
        {
            // Loads the markup layout; named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
