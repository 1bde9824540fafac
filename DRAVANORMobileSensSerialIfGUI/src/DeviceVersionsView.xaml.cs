using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for DeviceVersionsView.xaml
    /// </summary>
    public partial class DeviceVersionsView : UserControl
    {
        public DeviceVersionsView()
        {
            // InitializeComponent loads the XAML layout; named elements are null before it runs.
            InitializeComponent();
        }

    }
}
