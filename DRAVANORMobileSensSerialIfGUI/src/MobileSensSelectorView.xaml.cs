using DRAVANOR.Plot.GUI;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for the MobileSensSelectorView user control.
    /// </summary>
    public partial class MobileSensSelectorView : UserControl
    {
        /// <summary>
        /// Constructor for the MobileSensSelectorView.
        /// </summary>
        public MobileSensSelectorView()
        {
            // Loads the XAML markup for this control, so it has to run first in the constructor.
            InitializeComponent();
        }
    }
}
