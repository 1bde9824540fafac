using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// XAML view for <see cref="SerialIfDeviceViewModel"/>.
    /// </summary>
    public partial class SerialIfDeviceView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialIfDeviceView"/> class.
        /// </summary>
        public SerialIfDeviceView()
        {
            // Creates the layout defined in XAML; without this call the control shows nothing and
            // its bindings never attach.
            InitializeComponent();
        }
    }
}
