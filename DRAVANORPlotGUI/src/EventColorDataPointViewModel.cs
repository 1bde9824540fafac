using OxyPlot.Axes;
using OxyPlot.Wpf;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Class EventColorDataPointViewModel represents the view model for a data point that occured during an <see cref="EventModel"/>.
    /// </summary>
    public class EventColorDataPointViewModel : EventDataPointViewModel
    {
        /// <summary>
        /// Gets the color data point model associated with this view model.
        /// </summary>
        public EventColorDataPoint ColorPoint => (EventColorDataPoint)base.Model;
        /// <summary>
        /// Gets the color axis associated with this color data point.
        /// </summary>
        public IColorAxis ColorAxis { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventColorDataPointViewModel"/> class.
        /// </summary>
        /// <param name="model">The underlying color data point model.</param>
        /// <param name="cAxis">The color axis associated with the data point.</param>
        public EventColorDataPointViewModel(EventColorDataPoint model, IColorAxis cAxis) : base(model)
        {
            // The axis is kept for the lifetime of this view model, and the color is looked up on
            // every read of OxyColor rather than cached, so a change to the axis palette or range
            // shows up on the next binding refresh.
            ColorAxis = cAxis;
        }

        /// <summary>
        /// Gets the OxyColor of the color data point in the chart.
        /// </summary>
        public OxyPlot.OxyColor OxyColor => ColorAxis.GetColor(ColorPoint.ColorValue);
        /// <summary>
        /// Gets the WPF (System.Windows.Media.Color) representation of the color data point.
        /// </summary>
        public System.Windows.Media.Color Color => OxyColor.ToColor();
    }
}
