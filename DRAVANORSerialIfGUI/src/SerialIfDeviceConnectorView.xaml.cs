using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// XAML view for <see cref="SerialIfDeviceConnectorViewModel"/>.
    /// </summary>
    public partial class SerialIfDeviceConnectorView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialIfDeviceConnectorView"/> class.
        /// </summary>
        public SerialIfDeviceConnectorView()
        {
            // Loads the XAML layout and wires its named elements; any access to those elements
            // before this call fails, so code added to the constructor belongs after it.
            InitializeComponent();
        }
    }
}
