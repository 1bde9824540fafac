using OxyPlot;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Path = System.IO.Path;

namespace DRAVANOR.Plot.GUI.settings
{
    /// <summary>
    /// Utility class to serialize <see cref="PlotGUISettings"/>
    /// </summary>
    public static class PlotSettingsSerializer
    {
        /// <summary>
        /// Serialize the selected stream of data from <see cref="PlotGUISettings"/> to the given <see cref="Stream"/>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="settings"></param>
        public static void Serialize(Stream stream, PlotGUISettings settings)
        {
            // The writer is not disposed or flushed here; output from it reaches the stream only
            // when it is flushed.
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.UTF8,
                NewLineHandling = NewLineHandling.Entitize
            });
            var xmlSerializer = new XmlSerializer(typeof(PlotGUISettings));
            xmlSerializer.Serialize(writer, settings);
        }

        /// <summary>
        /// Deserialize generic data stream to the given <see cref="PlotGUISettings"/> if the stream matches the datatype,
        /// otherwise null will be returned.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static PlotGUISettings Deserialize(Stream stream)
        {
            var xmlSerializer = new XmlSerializer(typeof(PlotGUISettings));
            // Returns null if the XML root is not a PlotGUISettings element; a malformed file
            // throws InvalidOperationException.
            return xmlSerializer.Deserialize(stream) as PlotGUISettings;
        }

        /// <summary>
        /// Save the current <see cref="PlotGUISettings.Current"/> to the given <paramref name="path"/>.
        /// This is equal to calling <see cref="Save(PlotGUISettings, string)"/> with the current settings.
        /// </summary>
        /// <param name="path"></param>
        /// <exception cref="IOException"></exception>
        public static void Save(string path)
        {
            // Current is never null, so this path always saves.
            if (PlotGUISettings.Current is not { } settings)
            {
                return;
            }

            Save(settings, path);
        }

        /// <summary>
        /// Save the given <see cref="PlotGUISettings"/> to the given <paramref name="path"/>.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="path"></param>
        /// <exception cref="IOException"></exception>
        public static void Save(PlotGUISettings settings, string path)
        {
            // A path with no directory part, such as a root, throws IOException.
            string directory = Path.GetDirectoryName(path) ?? throw new IOException("Invalid Settings dir");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using FileStream file = File.Create(path);
            Serialize(file, settings);
        }

        /// <summary>
        /// Set <see cref="PlotGUISettings.Current"/> to the given <paramref name="settings"/>
        /// and save them to the provided <paramref name="path"/>.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="path"></param>
        /// <exception cref="IOException"></exception>
        public static void SetSave(PlotGUISettings settings, string path)
        {
            PlotGUISettings.Set(settings);
            Save(path);
        }

        /// <summary>
        /// Loads <see cref="PlotGUISettings"/> at given path and applies them to the program.
        /// </summary>
        /// <param name="path"></param>
        public static void Load(string path)
        {
            string locPath = path;
            // A missing file leaves Current unchanged.
            if (!File.Exists(locPath))
            {
                return;
            }

            using FileStream file = File.OpenRead(locPath);
            // A null deserialize result resets Current to defaults on its next read.
            PlotGUISettings.Set(Deserialize(file));
        }

        /// <summary>
        /// Loads <see cref="PlotGUISettings"/> at given path and updates <see cref="PlotGUISettings.Current"/>.
        /// </summary>
        /// <param name="path">The path to the settings file.</param>
        /// <param name="settings">If successful, the new settings; otherwise the old settings.</param>
        /// <returns>True if the settings were successfully loaded.</returns>
        public static bool TryLoad(string path, [NotNullWhen(true)] out PlotGUISettings settings)
        {
            settings = PlotGUISettings.Current;
            if (!File.Exists(path))
            {
                return false;
            }

            PlotGUISettings loaded;
            try
            {
                using FileStream file = File.OpenRead(path);
                loaded = Deserialize(file);
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            // True only when the file held PlotGUISettings and they were applied.
            if (loaded == null)
            {
                return false;
            }

            PlotGUISettings.Set(loaded);
            settings = PlotGUISettings.Current;
            return true;
        }
    }

}
