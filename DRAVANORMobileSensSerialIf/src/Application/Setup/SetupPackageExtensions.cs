/*
 * Helpers for setup packages: loading an optional plugin from bytes, parsing optional
 * configuration bytes, and building or matching file names from the setup name.
 */
namespace DRAVANOR.MobileSens.SerialIf.Application.Setup
{
    using System.Text;
    using V1_0_0;

    public static class SetupPackageExtensions
    {
        internal static ISetupPlugin? LoadPlugin(byte[]? pluginData)
        {
            // Null or empty plugin bytes mean there is no plugin, so the loader is not called.
            if (pluginData == null || pluginData.Length == 0)
            { return null; }

            ISetupPlugin? plugin = DRAVANOR.Plugin.PluginLoader.LoadPluginClass<ISetupPlugin>(
                pluginData);

            return plugin;
        }

        internal static Configuration? ParseConfiguration(byte[]? configData)
        { return configData == null ? null : configData.ParseConfig(); }

        public static string GenFileName(this SetupPackage setup, string ext = ".ms_setup")
        { return GenFileName(setup.Name, ext); }

        /// <summary>
        /// Example: name "Demo" with the default extension gives "Demo.ms_setup", and a null
        /// extension gives just "Demo".
        /// </summary>
        public static string GenFileName(string setupName, string ext = ".ms_setup")
        {
            StringBuilder fileName = new StringBuilder();
            fileName.Append(setupName);
            if (ext != null) { fileName.Append(ext); }
            return fileName.ToString();
        }

        /// <summary>
        /// Matches on a substring of the file name without its extension, so "dir/MyDemo2.bin"
        /// matches a setup named "Demo".
        /// </summary>
        public static bool IsValidFileName(this SetupPackage setup, string path)
        { return System.IO.Path.GetFileNameWithoutExtension(path).Contains(setup.Name); }
    }
}
