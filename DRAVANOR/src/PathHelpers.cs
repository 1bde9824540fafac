using System.Reflection;

namespace DRAVANOR;

public static class PathHelpers
{
    /// <summary>
    /// Appends suffix to the file name before its extension ("dir/a.seex" with "Image" gives "dir/a_Image.seex").
    /// </summary>
    public static string ExtendFileName(string path, string suffix) =>
        Path.Combine(Path.GetDirectoryName(path) ?? string.Empty,
            $"{Path.GetFileNameWithoutExtension(path)}_{suffix}{Path.GetExtension(path)}");
}

public static class UserPathHelpers
{
    /// <summary>
    /// The application's folder in the user's local application data (created if missing).
    /// </summary>
    public static string AppUserFolder()
    {
        string app = Assembly.GetEntryAssembly()?.GetName().Name ?? "DRAVANOR";
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DRAVANOR", app);
        Directory.CreateDirectory(path);
        return path;
    }
}
