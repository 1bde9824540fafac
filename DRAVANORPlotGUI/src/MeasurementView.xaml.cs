using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Provides a view of the measurements.
    /// </summary>
    public partial class MeasurementView : UserControl
    {
        /// <summary>
        /// This component encapsulates the XML-described GUI elements contained in the file
        /// 'GUI/Controls/Plot/Cursor/Measurement/MeasurementView.xaml'.
        /// </summary>
        public MeasurementView() { InitializeComponent(); }
    }
}
