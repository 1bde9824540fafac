using System.Threading.Tasks;

using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.Application.Setup;

namespace DRAVANOR.MobileSens.SerialIf.GUI.Setup
{
    /// <summary>
    /// Hooks run right before and right after the configuration is written. A setup with a plugin
    /// runs the plugin's call as a step of the action group, whose error fails the step; without a
    /// plugin nothing is added.
    /// </summary>
    public static class SetupViewModelHelpers
    {
        public static Task<Result<IString>> PreConfigAsync(SetupViewModel setup, IActionGroup actionGroup)
            => PluginStepAsync(setup, actionGroup, "Plugin Pre-Configuration", plugin => plugin.PreConfigAsync(setup.Control, actionGroup));

        public static Task<Result<IString>> PostConfigAsync(SetupViewModel setup, IActionGroup actionGroup)
            => PluginStepAsync(setup, actionGroup, "Plugin Post-Configuration", plugin => plugin.PostConfigAsync(setup.Control, actionGroup));

        private static async Task<Result<IString>> PluginStepAsync(SetupViewModel setup, IActionGroup actionGroup, string title,
            Func<ISetupPlugin, Task<Result<IString>>> call)
        {
            if (setup.Setup.HasPlugin)
            {
                using IAction action = actionGroup.AddAction(title.ToFixedString());
                Result<IString> res = await call(setup.Setup.Plugin);
                if (res.IsError)
                {
                    action.SetError(res.Error);
                    return res;
                }
                action.Complete();
            }
            return Result<IString>.Ok;
        }
    }
}
