using System;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Interaction logic for the connector view.
    /// </summary>
    public partial class MobileSensConnectorView : UserControl
    {
        /// <summary>
        /// Constructor for the Mobile Sense connector view.
        /// </summary>
        public MobileSensConnectorView()
        {
            // Loads the XAML markup; it must run before anything uses the control's elements.
            InitializeComponent();
        }
    }

    /// <summary>
    /// View model for the Mobile Sense connector.
    /// </summary>
    public class MobileSensConnectorViewModel : MobileSensCollectionHandlerViewModel, IDisposable
    {
        /// <summary>
        /// Creates a new Mobile Sense connector view model based on
        /// the given collector view model.
        /// </summary>
        /// <param name="collector">The collector view model for the connector.</param>
        public MobileSensConnectorViewModel(MobileSensCollectorViewModel collector) : base(collector)
        {
        }

        /// <summary>
        /// Constructor for the Mobile Sense connector view model
        /// that uses the given open-close handler for the view model.
        /// </summary>
        /// <param name="collector">The collector view model for the handler.</param>
        /// <param name="openCloseHandler">The open-close handler for the view model.</param>
        public MobileSensConnectorViewModel(MobileSensCollectorViewModel collector,
                                            IMobileSensOpenCloseHandler openCloseHandler) :
            base(collector, openCloseHandler)
        {
        }

        /// <summary>
        /// Called by the base class to signal that a device has been selected.
        /// For the connector, this means that a device is to be opened.
        /// </summary>
        protected override void SelectedDeviceChanged()
        {
            // A cleared selection just returns: this method only opens a device and never closes
            // one.
            if (!HasDevice)
            {
                return;
            }
            // An open device is not opened a second time.
            if (IsOpen)
            {
                return;
            }
            OpenDeviceAsync();
        }
    }
}
