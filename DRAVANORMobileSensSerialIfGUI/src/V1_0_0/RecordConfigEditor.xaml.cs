namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    using System.Windows.Controls;

    /// <summary>
    /// An editor for the RecordConfig object
    /// </summary>
    public partial class RecordConfigEditor : UserControl
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public RecordConfigEditor()
        {
            // Loads the XAML layout; without this call the editor shows nothing and its named
            // elements stay null.
            this.InitializeComponent();
        }
    }
}
