using System.Windows.Controls;

using DRAVANOR.GUI;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for EventTemplateView.xaml
    /// </summary>
    public partial class EventTemplateView : UserControl
    {
        /// <summary>
        /// Constructor of the View.
        /// </summary>
        public EventTemplateView()
        {
            // Builds the controls from EventTemplateView.xaml; its named fields stay null until
            // then.
            InitializeComponent();
        }
    }
}
