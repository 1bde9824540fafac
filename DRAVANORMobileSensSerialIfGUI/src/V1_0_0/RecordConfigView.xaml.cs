namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    using System.Windows.Controls;

    /// <summary>
    /// A read only view for the RecordConfig object
    /// </summary>
    public partial class RecordConfigView : UserControl
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public RecordConfigView()
        {
            // Builds the view from its XAML; named elements are null until this call has run.
            this.InitializeComponent();
        }
    }
}
