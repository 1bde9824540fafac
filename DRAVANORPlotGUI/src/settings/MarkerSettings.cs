/*
 * Holds optional marker looks; a null value lets the applying code fall back, for example to size
 * 5 or square markers.
 */
using OxyPlot;
using System.Reflection;

namespace DRAVANOR.Plot.GUI.settings
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class MarkerSettings
    {
        /// <summary>
        /// This is a field, not a property; null becomes marker resolution 0 on line series.
        /// </summary>
        public int? Resolution;
        public ColorRGB? Fill { get; set; }
        public double? Size { get; set; }
        public ColorRGB? Stroke { get; set; }
        public double? StrokeThickness { get; set; }
        public MarkerType? Type { get; set; }

        public static readonly MarkerSettings Default = new MarkerSettings();
    }
}
