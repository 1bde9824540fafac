/*
 * Shows OK-only message boxes owned by the active window from WindowHandlerService, posting each
 * call through DispatcherHelper.CheckBeginInvokeOnUI.
 */
using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// All MessageBox functions will run in the application window the use the UI Multithread feature.
    /// </summary>
    public class MessageBoxService : IMessageService
    {
        private readonly WindowHandlerService WindowHandler;

        /// <summary>
        /// The active window the the Service runs
        /// </summary>
        public Window ActiveWindow => WindowHandler.ActiveWindow;

        public MessageBoxService(WindowHandlerService windowHandler)
        {
            WindowHandler = windowHandler;
        }

        private void Send(Window owner, MessageType type, IString title, IString msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                MessageBox.Show(owner, msg.Value, title.Value, MessageBoxButton.OK, MessageBoxHelper.GetMessageBoxImage(type));
            });
        }

        public void Send(MessageType type, IString title, IString msg)
        {
            // ActiveWindow is read inside the posted lambda, so the owner is the window active
            // when the lambda runs, not when Send was called.
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                // The caption is the given title with the type's name appended in square brackets,
                // wrapped back into an IString.
                Send(ActiveWindow, type, $"{title.Value}[{MessageTypeHelper.GetName(type)}]".ToFixedString(), msg);
            });
        }

        public void Send(MessageType type, IString msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                // Without a title, the type's name alone becomes the caption.
                Send(ActiveWindow, type, MessageTypeHelper.GetName(type).ToFixedString(), msg);
            });
        }
    }
}
