using System.Reflection;
using System.Windows.Media;
using OxyColor = OxyPlot.OxyColor;

namespace DRAVANOR.Plot.GUI.settings
{
    /// <summary>
    /// Serializable ARGB colour; converts implicitly between WPF Color and OxyColor.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public struct ColorRGB
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        /// <summary>
        /// All channels zero, so alpha 0 means fully transparent.
        /// </summary>
        public static ColorRGB Undefined => new() { A = 0, R = 0, G = 0, B = 0 };

        /// <summary>
        /// Implicit conversion <see cref="Color"/> to <see cref="ColorRGB"/>
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator ColorRGB(Color color) => new() { A = color.A, R = color.R, G = color.G, B = color.B };

        /// <summary>
        /// Implicit conversion <see cref="ColorRGB"/> to <see cref="Color"/>
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator Color(ColorRGB color) => new() { A = color.A, R = color.R, G = color.G, B = color.B };

        /// <summary>
        /// Implicit conversion <see cref="ColorRGB"/> to <see cref="OxyColor"/>
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator OxyPlot.OxyColor(ColorRGB color) => OxyColor.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// Implicit conversion <see cref="OxyColor"/> to <see cref="ColorRGB"/>
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static implicit operator ColorRGB(OxyPlot.OxyColor color) => new() { A = color.A, R = color.R, G = color.G, B = color.B };
    }

    public static class ColorRGBExtensions
    {
        public static OxyPlot.OxyColor ToOxyColor(this ColorRGB color)
        {
            // Uses the implicit conversion to OxyColor, with alpha kept.
            return color;
        }
    }
}
