using System.Windows.Controls;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// XAML view for <see cref="SerialIfDeviceSelectorViewModel"/>.
    /// </summary>
    public partial class SerialIfDeviceSelectorView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialIfDeviceSelectorView"/> class.
        /// </summary>
        public SerialIfDeviceSelectorView()
        {
            // Builds the controls declared in the XAML; this must run first so the layout exists
            // before the view model is bound to it.
            InitializeComponent();
        }
    }
}
