namespace DRAVANOR.MobileSens.SerialIf.Application.Setup
{
    /// <summary>
    /// The plug-in a setup package may carry: a .NET assembly holding a public class with a
    /// parameterless constructor that implements this interface (loaded by
    /// <see cref="DRAVANOR.Plugin.PluginLoader"/>).
    /// </summary>
    public interface ISetupPlugin
    {
    }
}
