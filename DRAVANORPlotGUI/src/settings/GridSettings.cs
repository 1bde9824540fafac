/*
 * Describes the look of major gridlines, with defaults of black, dashed lines that are 0.5 thick.
 */
using System.Reflection;
using System.Windows.Media;
using OxyPlot;

namespace DRAVANOR.Plot.GUI.settings
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class GridSettings
    {
        /// <summary>
        /// Colors.Black converts to ColorRGB through its implicit operator, which keeps its full
        /// alpha of 255.
        /// </summary>
        public ColorRGB MajorGridlineColor { get; set; } = Colors.Black;
        public LineStyle MajorGridlineStyle { get; set; } = LineStyle.Dash;
        public double MajorGridlineThickness { get; set; } = 0.5;

        public static readonly GridSettings Default = new();
    }
}
