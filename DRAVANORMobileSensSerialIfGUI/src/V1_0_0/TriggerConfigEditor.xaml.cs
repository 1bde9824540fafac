namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    using System.Windows.Controls;

    /// <summary>
    /// An editor for the TriggerConfig object
    /// </summary>
    public partial class TriggerConfigEditor : UserControl
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public TriggerConfigEditor()
        {
            // Loads the XAML layout; any code touching named elements must come after this call.
            this.InitializeComponent();
        }
    }
}
