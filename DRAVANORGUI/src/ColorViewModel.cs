using System.Windows.Media;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// The view model for a single color.
    /// </summary>
    public class ColorViewModel : ViewModelBase
    {
        /// <summary>
        /// The name of the color.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The value of the color.
        /// </summary>
        public Color Color {  get; }
        /// <summary>
        /// Creates a new <see cref="ColorViewModel"/>.
        /// </summary>
        /// <param name="name">The name of the color..</param>
        /// <param name="color">The value of the color.</param>
        public ColorViewModel(string name, Color color)
        {
            Name = name;
            Color = color;
        }
    }
}
