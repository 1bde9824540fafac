/*
 * Wraps marker settings for scatter series, defaulting to red cross markers; an unset size falls
 * back to 5 and an unset stroke thickness to 1.
 */
using OxyPlot;
using System.Reflection;
using System.Windows.Media;

namespace DRAVANOR.Plot.GUI.settings
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ScatterSeriesSettings
    {
        public MarkerSettings MarkerSettings { get; set; } = new()
        {
            Type = MarkerType.Cross,
            Fill = Colors.Red,
            Stroke = Colors.Red
        };
    }
}
