// Stand-in for the OxyPlot WPF renderer (OxyPlot.Wpf.PlotView): a WPF control that hosts a PlotModel and
// its controller so the model attaches to a view and updates; it draws nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// A plot view control: <see cref="Model"/> is attached to this view, <see cref="InvalidatePlot"/> updates it.
    /// </summary>
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView),
                                        new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged()));

        public static readonly DependencyProperty ControllerProperty =
            DependencyProperty.Register(nameof(Controller), typeof(IPlotController), typeof(PlotView));

        private readonly object modelLock = new();
        private PlotModel? currentModel;
        private IPlotController? defaultController;

        public PlotModel? Model
        {
            get => (PlotModel?)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public IPlotController? Controller
        {
            get => (IPlotController?)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        public PlotModel? ActualModel => currentModel;

        Model? IView.ActualModel => ActualModel;

        IController IView.ActualController => Controller ?? (defaultController ??= new PlotController());

        public OxyRect ClientArea => new(0, 0, ActualWidth, ActualHeight);

        private void OnModelChanged()
        {
            lock (modelLock)
            {
                if (currentModel != null)
                {
                    ((IPlotModel)currentModel).AttachPlotView(null);
                    currentModel = null;
                }

                if (Model != null)
                {
                    ((IPlotModel)Model).AttachPlotView(this);
                    currentModel = Model;
                }
            }

            InvalidatePlot();
        }

        /// <summary>
        /// In this stub InvalidatePlot only updates the model. OxyPlot's WPF PlotView also redraws
        /// the plot.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            PlotModel? model = ActualModel;
            if (model == null)
            {
                return;
            }

            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Update(updateData);
            }
        }

        /// <summary>
        /// The tracker, zoom-rectangle and cursor methods are empty in this stub; OxyPlot's view
        /// shows the tracker, rectangle and cursor.
        /// </summary>
        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideTracker()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }
    }
}
