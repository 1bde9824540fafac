/*
 * Groups all plot look settings into one object and keeps a single process-wide current instance,
 * which is created from defaults on first read. Set replaces that instance as a whole. Code that
 * reads Current afterwards sees the new object, while references taken earlier still point to the
 * old one. GlobalPath names the settings file under the user's Documents folder.
 */
using System;
using System.IO;
using OxyPlot;
using Path = System.IO.Path;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace DRAVANOR.Plot.GUI.settings
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class PlotGUISettings
    {
        /// <summary>
        /// The default value of every <see cref="PlotGUISettings"/> property.
        /// </summary>
        public static PlotGUISettings Default => new();

        public PlotSettings Plot { get; set; } = new();
        public LineSeriesSettings LineSeries { get; set; } = new();
        public ScatterSeriesSettings ScatterSeries { get; set; } = new();
        /// <summary>
        /// These shared marker defaults differ from MarkerSettings.Default, which leaves every
        /// value null.
        /// </summary>
        public MarkerSettings Marker { get; set; } = new()
        {
            Type = MarkerType.Star,
            Size = 3,
            StrokeThickness = 2,
            Stroke = Colors.Black,
            Fill = Colors.Black,
            Resolution = 1
        };

        public CursorSettings Cursor { get; set; } = new();
        public GridSettings Grid { get; set; } = new();

        /// <summary>
        /// Private, so code outside this class gets new instances through Default.
        /// </summary>
        private PlotGUISettings() { }

        private static PlotGUISettings current = null;
        private static readonly string path = "Settings.xml";
        /// <summary>
        /// The file lives under the user's Documents folder in DRAVANOR\MobileSens\Settings.xml.
        /// </summary>
        private static readonly string globalDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DRAVANOR", "MobileSens");
        public static readonly string GlobalPath = Path.Combine(globalDir, path);

        /// <summary>
        /// Current settings instance
        /// </summary>
        public static PlotGUISettings Current
        {
            get
            {
                // On the first read with nothing set, a fresh default instance is built; after
                // Set(null), the next read rebuilds the defaults.
                current ??= Default;
                return current;
            }
        }

        /// <summary>
        /// Update <see cref="Current"/> settings
        /// </summary>
        /// <param name="settings"></param>
        public static void Set(PlotGUISettings settings)
        {
            // Null is accepted here; the next read of Current then falls back to defaults.
            current = settings;
        }
    }
}
