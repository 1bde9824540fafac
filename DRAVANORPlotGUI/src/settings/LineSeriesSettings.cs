/*
 * Holds an optional line style and stroke thickness for line series; a null value leaves the
 * series' own value unchanged.
 */
using System.IO;
using OxyPlot;
using Path = System.IO.Path;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace DRAVANOR.Plot.GUI.settings
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LineSeriesSettings
    {
        public LineStyle? LineStyle { get; set; }
        public double? StrokeThickness { get; set; }
    }
}
