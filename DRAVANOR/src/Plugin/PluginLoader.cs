using System.Reflection;

namespace DRAVANOR.Plugin;

/// <summary>
/// Loads a .NET assembly and creates the first public class in it that implements
/// <typeparamref name="T"/> (non-abstract, with a parameterless constructor).
/// </summary>
public static class PluginLoader
{
    /// <summary>
    /// Loads the plug-in from the raw assembly image; null when the image is no assembly or holds
    /// no such class.
    /// </summary>
    public static T? LoadPluginClass<T>(byte[] assemblyData) where T : class
    {
        Assembly assembly;
        try
        {
            assembly = Assembly.Load(assemblyData);
        }
        catch (BadImageFormatException)
        {
            return null;
        }
        return CreateInstance<T>(assembly);
    }

    /// <summary>
    /// Loads the plug-in from the assembly file at <paramref name="path"/>; null when the file is
    /// no assembly or holds no such class.
    /// </summary>
    public static T? LoadPluginClass<T>(string path) where T : class
    {
        Assembly assembly;
        try
        {
            assembly = Assembly.LoadFrom(path);
        }
        catch (BadImageFormatException)
        {
            return null;
        }
        return CreateInstance<T>(assembly);
    }

    private static T? CreateInstance<T>(Assembly assembly) where T : class
    {
        Type? type = assembly.GetExportedTypes().FirstOrDefault(t =>
            t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
        return type == null ? null : (T?)Activator.CreateInstance(type);
    }
}
