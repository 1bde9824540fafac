/*
 * Opens a modal event dialog for any of the three event data source kinds. The untyped entry point
 * dispatches on the runtime type to a typed overload. That overload builds the matching model and
 * calls Setup on it, wraps the model in its view model and then in a dialog view model. The dialog
 * is owned by the currently active window.
 */
using OxyPlot;
using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI.oxy;
using System.Windows;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Window Interaction logic of the event dialog
    /// </summary>
    public partial class EventDialog : DlgWindow
    {
        public EventDialog(EventDialogViewModel vm, Window owner = null) : base(vm, owner)
        {
            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // the view model as they are created.
            this.DataContext = vm;
            this.InitializeComponent();
        }

        public static void ShowDialog(EventDataSourceBase evdsBase)
        {
            switch (evdsBase)
            {
                case EventDataSource evds:
                    ShowDialog(evds);
                    break;
                case ColorEventDataSource evds:
                    ShowDialog(evds);
                    break;
                case ColorRangeEventDataSource evds:
                    ShowDialog(evds);
                    break;
                default:
                    // Any other subtype of EventDataSourceBase ends up here.
                    throw new System.ArgumentException("Invalid EventDataSource type", nameof(evdsBase));
            }
        }

        public static void ShowDialog(string title, EventDataPoint[] dataPoints)
        {
            // The plain source is built from the given points exactly as they are passed in.
            ShowDialog(new EventDataSource(title, dataPoints));
        }

        public static void ShowDialog(EventViewModelBase evVMBase)
        {
            // ShowDialog blocks until the window closes.
            new EventDialog(new EventDialogViewModel(evVMBase), WindowHandler.Instance.ActiveWindow).ShowDialog();
        }

        public static void ShowDialog(EventDataSource evds)
        {
            EventModel evm = new EventModel(evds);
            // Setup must run before the view model is built, because it creates the axes and
            // series and sets the initial zoom.
            evm.Setup();

            ShowDialog(new EventViewModel(evm));
        }

        public static void ShowDialog(ColorEventDataSource evds)
        {
            ColorEventModel evm = new ColorEventModel(evds);
            evm.Setup();

            ShowDialog(new ColorEventViewModel(evm));
        }

        public static void ShowDialog(ColorRangeEventDataSource evds)
        {
            ColorRangeEventModel evm = new ColorRangeEventModel(evds);
            evm.Setup();

            ShowDialog(new ColorRangeEventViewModel(evm));
        }
    }
}
