namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    using System.Windows.Controls;

    /// <summary>
    /// A read only view for the RecordDescription object
    /// </summary>
    public partial class RecordDescrView : UserControl
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public RecordDescrView()
        {
            // Loads the XAML layout; named elements cannot be used before this call completes.
            this.InitializeComponent();
        }
    }
}
