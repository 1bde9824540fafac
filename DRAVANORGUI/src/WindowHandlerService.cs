using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Instance wrapper over the shared WindowHandler.Instance, so the window access can be passed
    /// in, as MessageBoxService receives it.
    /// </summary>
    public class WindowHandlerService
    {
        public WindowHandlerService()
        {
        }

        /// <summary>
        /// UI Thread dispacher helper
        /// </summary>
        WindowHandler Handler => WindowHandler.Instance;

        /// <summary>
        /// The active window at the UI thread
        /// </summary>
        public Window ActiveWindow => Handler.ActiveWindow;

        /// <summary>
        /// Set the default application window
        /// </summary>
        /// <param name="window">The application window</param>
        public void SetApplicationWindow(Window window)
        {
            Handler.SetApplicationWindow(window);
        }
    }
}
