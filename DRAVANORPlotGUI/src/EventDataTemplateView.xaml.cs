using System.Windows.Controls;

using DRAVANOR.GUI;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Interaction logic for EventDataTemplateView.xaml
    /// </summary>
    public partial class EventDataTemplateView : UserControl
    {
        /// <summary>
        /// Constructor of the View.
        /// </summary>
        public EventDataTemplateView()
        {
            // Builds the controls declared in the XAML; named elements are null until this
            // returns.
            InitializeComponent();
        }
    }
}
