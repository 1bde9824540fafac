using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Class EventColorRangeViewModel represents the view model for an individual color with a range.
    /// </summary>
    public class EventColorRangeViewModel : EventColorViewModelBase
    {
        /// <summary>
        /// Gets the ColorRange model associated with this view model.
        /// </summary>
        public EventColorRange Model;

        /// <summary>
        /// Gets the identifier of the color range.
        /// </summary>
        public override string ID => Model.ID;

        /// <summary>
        /// Gets the color value of the color range.
        /// </summary>
        public override Color Color => Model.Color;

        /// <summary>
        /// Gets the upper limit of the color range.
        /// </summary>
        public double Upper => Model.Upper;

        /// <summary>
        /// Constructor with a specified model.
        /// </summary>
        /// <param name="model">The associated color range model.</param>
        public EventColorRangeViewModel(EventColorRange model)
        {
            // Upper is read through the model on each access; replacing the public Model field
            // does not notify bindings.
            Model = model;
        }
    }

    /// <summary>
    /// Class ColorRangeEventViewModel represents the view model for a color range event.
    /// </summary>
    /// <seealso cref="ColorEventBaseViewModel"/>
    /// <seealso cref="ColorEventModel"/>
    public class ColorRangeEventViewModel : ColorEventBaseViewModel
    {
        /// <summary>
        /// Gets the color range event model associated with this view model.
        /// </summary>
        public ColorRangeEventModel ColorRangeModel => (ColorRangeEventModel)ColorModelBase;

        /// <summary>
        /// Ranges are fixed at construction; SetData on the base class leaves this list untouched.
        /// </summary>
        private readonly EventColorRangeViewModel[] colorVMs;

        /// <summary>
        /// Gets the collection of color range view models.
        /// </summary>
        public IEnumerable<EventColorRangeViewModel> ColorVMs => colorVMs;

        /// <summary>
        /// Creates view models for the colors ranges in the color range event model.
        /// </summary>
        /// <param name="model">The color range event model.</param>
        /// <returns>An arrray of color range view models.</returns>
        private static EventColorRangeViewModel[] CreateVMs(ColorRangeEventModel model)
        {
            // The view models keep the order of the model's range array, so the list shows ranges
            // in that order.
            EventColorRangeViewModel[] vms = new EventColorRangeViewModel[model.ColorRangeDataSource.Colors.Length];
            for (int i = 0; i < vms.Length; i++)
            {
                vms[i] = new EventColorRangeViewModel(model.ColorRangeDataSource.Colors[i]);
            }

            return vms;
        }

        /// <summary>
        /// Constructor with a specified model.
        /// </summary>
        /// <param name="model">The color range event model associated with this viewmodel.</param>
        public ColorRangeEventViewModel(ColorRangeEventModel model) : base(model)
        {
            // ColorRangeModel casts ColorModelBase; the base constructor stores the same model, so
            // the cast holds.
            colorVMs = CreateVMs(ColorRangeModel);
        }
    }
}
