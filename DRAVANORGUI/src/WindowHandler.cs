using System;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Windows;

namespace DRAVANOR.GUI;

public class WindowHandler : ViewModelBase
{
    private WindowHandler() { }

    /// <summary>
    /// Lazy creation is thread-safe by default, so only one WindowHandler is ever constructed.
    /// </summary>
    private static readonly Lazy<WindowHandler> instance = new Lazy<WindowHandler>(() => new WindowHandler());

    /// <summary>
    /// Singleton instance of the WindowHandler
    /// </summary>
    public static WindowHandler Instance { get { return instance.Value; } }


    private Window applicationWindow;

    /// <summary>
    /// Main window of application
    /// </summary>
    public Window ApplicationWindow
    {
        get
        {
            // Until SetApplicationWindow is called, the application's main window is used, and
            // that may itself be null.
            if (applicationWindow == null)
            {
                return Application.Current.MainWindow;
            }
            return applicationWindow;
        }
        private set
        {
            SetProperty(ref applicationWindow, value);
        }
    }

    public void SetApplicationWindow(Window window) => ApplicationWindow = window;


    private Window _activeWindow;

    /// <summary>
    /// Currently active window
    /// </summary>
    public Window ActiveWindow
    {
        get
        {
            if (_activeWindow == null)
            {
                // With no loaded window tracked, falls back to the main window.
                return Application.Current.MainWindow;
            }
            return _activeWindow;
        }
        private set
        {
            SetProperty(ref _activeWindow, value);
        }
    }

    /// <summary>
    /// Called at same time as Loaded event from Window.
    /// </summary>
    /// <param name="window"></param>
    public void OnLoad(Window window)
    {
        ActiveWindow = window;
    }

    /// <summary>
    /// Called at same time as Unloaded event from Window.
    /// </summary>
    public void OnUnload()
    {
        // Goes back to the owner of the active window, not to the window loaded before it; a
        // window without an owner clears the field, so the getter returns the main window again.
        ActiveWindow = ActiveWindow?.Owner;
    }

}
