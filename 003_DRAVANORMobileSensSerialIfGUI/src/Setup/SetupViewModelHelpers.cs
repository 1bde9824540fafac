using System.Threading.Tasks;

using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Hooks run right before and right after the configuration is written. A setup with a plugin
    /// reports the plugin step in the action group; the plugin interface offers no calls, so
    /// nothing else is done.
    /// </summary>
    public static class SetupViewModelHelpers
    {
        public static Task<Result<IString>> PreConfigAsync(SetupViewModel setup, IActionGroup actionGroup)
            => PluginStepAsync(setup, actionGroup, "Plugin Pre-Configuration");

        public static Task<Result<IString>> PostConfigAsync(SetupViewModel setup, IActionGroup actionGroup)
            => PluginStepAsync(setup, actionGroup, "Plugin Post-Configuration");

        private static Task<Result<IString>> PluginStepAsync(SetupViewModel setup, IActionGroup actionGroup, string title)
        {
            if (setup.Setup.HasPlugin)
            {
                using IAction action = actionGroup.AddAction(title.ToFixedString());
                action.Complete();
            }
            return Task.FromResult(Result<IString>.Ok);
        }
    }
}
