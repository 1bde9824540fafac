using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Abstract base class EventColorViewModelBase represents the base view model for individual event colors.
    /// </summary>
    public abstract class EventColorViewModelBase : DRAVANOR.GUI.ViewModelBase
    {
        /// <summary>
        /// Gets the identifier of the color.
        /// </summary>
        public abstract string ID { get; }

        /// <summary>
        /// Gets the color value.
        /// </summary>
        public abstract Color Color { get; }
    }

    /// <summary>
    /// Class EventColorViewModel represents the view model for an individual event color.
    /// </summary>
    public class EventColorViewModel : EventColorViewModelBase
    {
        /// <summary>
        /// Gets the color model associated with this view model.
        /// </summary>
        public EventColor Model;

        /// <summary>
        /// Gets the identifier of the color.
        /// </summary>
        public override string ID => Model.ID;

        /// <summary>
        /// Gets the color value.
        /// </summary>
        public override Color Color => Model.Color;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventColorViewModel"/> class.
        /// </summary>
        /// <param name="model">The color model associated with this view model.</param>
        public EventColorViewModel(EventColor model)
        {
            // Model is a public field, so replacing it does not raise property change for ID or
            // Color.
            Model = model;
        }
    }

    /// <summary>
    /// Class ColorEventViewModel represents the view model for a color event.
    /// <seealso cref="ColorEventBaseViewModel"/>
    /// <seealso cref="ColorEventModel"/>
    /// </summary>
    public class ColorEventViewModel : ColorEventBaseViewModel
    {
        /// <summary>
        /// Gets the color event model associated with this view model.
        /// </summary>
        public ColorEventModel ColorModel => (ColorEventModel)ColorModelBase;

        /// <summary>
        /// Colors are created once in the constructor and are not rebuilt by SetData, so the legend
        /// reflects the palette at construction time.
        /// </summary>
        private readonly EventColorViewModel[] colorVMs;

        /// <summary>
        /// Gets the collection of color view models.
        /// </summary>
        public IEnumerable<EventColorViewModel> ColorVMs => colorVMs;

        /// <summary>
        /// Creates view models for the colors in the color event model.
        /// </summary>
        /// <param name="model">The color event model.</param>
        /// <returns>An array of color view models.</returns>
        private static EventColorViewModel[] CreateVMs(ColorEventModel model)
        {
            // An empty palette yields an empty array and an empty legend.
            EventColorViewModel[] vms = new EventColorViewModel[model.ColorDataSource.Colors.Length];
            for (int i = 0; i < vms.Length; i++)
            {
                vms[i] = new EventColorViewModel(model.ColorDataSource.Colors[i]);
            }

            return vms;
        }

        /// <summary>
        /// Constructor with a specified model.
        /// </summary>
        /// <param name="model">The color event model associated with this viewmodel.</param>
        public ColorEventViewModel(ColorEventModel model) : base(model)
        {
            // This runs after the base constructor has already built the data point view models.
            colorVMs = CreateVMs(ColorModel);
        }
    }
}
