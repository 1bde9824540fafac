namespace DRAVANOR.MobileSens.SerialIf.Application.Setup
{
    /// <summary>
    /// The plug-in a setup package may carry: a .NET assembly holding a public class with a
    /// parameterless constructor that implements this interface (loaded by
    /// <see cref="DRAVANOR.Plugin.PluginLoader"/>). The configure step of a setup calls it right
    /// before and right after it writes the configuration of <c>control.Data</c>, inside its device
    /// job (so a call must not wait for another job of <c>control.TaskHandler</c>); an error fails
    /// the step.
    /// </summary>
    public interface ISetupPlugin
    {
        Task<Result<IString>> PreConfigAsync(IMobileSensControl control, IActionGroup actionGroup);

        Task<Result<IString>> PostConfigAsync(IMobileSensControl control, IActionGroup actionGroup);
    }
}
