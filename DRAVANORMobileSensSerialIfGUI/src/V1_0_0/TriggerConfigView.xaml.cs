namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    using System.Windows.Controls;

    /// <summary>
    /// A read only view for the TriggerConfig object
    /// </summary>
    public partial class TriggerConfigView : UserControl
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public TriggerConfigView()
        {
            // Builds the read only view from its XAML; without it the control renders empty and
            // named elements stay null.
            this.InitializeComponent();
        }
    }
}
