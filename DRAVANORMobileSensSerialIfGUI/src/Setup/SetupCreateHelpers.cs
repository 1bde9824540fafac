using System.IO;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;
using DRAVANOR.Plugin;
using static DRAVANOR.FixedStringHelpers;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Helper methods for creating Setups
    /// </summary>
    public static class SetupCreateHelpers
    {
        #region CMD

        /// <summary>
        /// Tries to load the plugin at path
        /// </summary>
        /// <param name="path">path to the plugin</param>
        /// <returns>the loaded plugin or an error message</returns>
        public static Result<ISetupPlugin, IString> ParsePlugin(string path)
        {
            // A missing file is reported separately so it is not confused with a file that loads
            // but holds no plugin class.
            if (File.Exists(path) is false)
            {
                return Result<ISetupPlugin, IString>.FromError("Invalid Plugin Path".ToFixedString());
            }

            // A null result means the file did not provide an ISetupPlugin implementation.
            ISetupPlugin? plugin = PluginLoader.LoadPluginClass<ISetupPlugin>(path);
            if (plugin is null)
            {
                return Result<ISetupPlugin, IString>.FromError("Invalid Plugin File".ToFixedString());
            }

            return Result<ISetupPlugin, IString>.FromResult(plugin);
        }

        #endregion
    }
}
