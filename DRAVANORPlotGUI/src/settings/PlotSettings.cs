/*
 * Holds settings that apply to the whole plot, here only the background color of the plot area.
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
    public class PlotSettings
    {
        /// <summary>
        /// Background color of the plot area.
        /// </summary>
        public ColorRGB PlotAreaBackground { get; set; } = ColorRGB.Undefined;

        /// <summary>
        /// One shared instance with settable properties, so a change made through it is seen by
        /// every reader.
        /// </summary>
        public static readonly PlotSettings Default = new();
    }
}
