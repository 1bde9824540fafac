using DRAVANOR.GUI;
using System;
using System.IO;
using System.Threading.Tasks;

namespace DRAVANOR.Plot.GUI.settings
{
    /// <summary>
    /// Watches a directory for filesystem events
    /// </summary>
    public static class SettingsWatcher
    {
        /// <summary>
        /// Filesystem watcher handle
        /// </summary>
        private static FileSystemWatcher Watcher;

        /// <summary>
        /// Settings loader which is called when a file is updated
        /// </summary>
        private static Action<string> Loader;

        /// <summary>
        /// Whether a file update is currently being processed
        /// </summary>
        private static bool WatchUpdated;

        /// <summary>
        /// Event when <see cref="PlotGUISettings"/> have been applied to the system
        /// </summary>
        public static event SettingsUpdatedCallback SettingsUpdated;

        /// <summary>
        /// Setup a watchdog to the given file path
        /// </summary>
        /// <param name="path"></param>
        public static void SetupWatch(string path, Action<string> loader)
        {
            // Only the first call has any effect; a later path or loader is ignored.
            if (Watcher != null)
            {
                return;
            }

            Loader = loader;

            string dir = Path.GetDirectoryName(path);
            // A missing directory is created so the watch sees the file once it is first saved.
            if (dir is null) return;
            Directory.CreateDirectory(dir);

            string filter = Path.GetFileName(path);
            if (filter is null) return;

            // Watches only the one file name in its own directory, with most change kinds, so that
            // saves made by editors that replace the file are also seen.
            Watcher = new FileSystemWatcher(dir)
            {
                NotifyFilter = NotifyFilters.LastWrite
                             | NotifyFilters.FileName
                             | NotifyFilters.DirectoryName
                             | NotifyFilters.Attributes
                             | NotifyFilters.Size
                             | NotifyFilters.LastAccess
                             | NotifyFilters.CreationTime
                             | NotifyFilters.Security
            };

            Watcher.Changed += OnWatcherChanged;
            Watcher.Created += OnWatcherChanged;
            Watcher.Deleted += OnWatcherChanged;
            Watcher.Renamed += OnWatcherChanged;
            Watcher.Error += OnWatcherError;

            Watcher.Filter = filter;
            Watcher.IncludeSubdirectories = false;
            Watcher.EnableRaisingEvents = true;
        }

        private static void OnWatcherChanged(object sender, FileSystemEventArgs e)
        {
            // A single flag drops further events while a reload is in progress, since one save
            // raises several events.
            if (WatchUpdated) return;
            WatchUpdated = true;

            DispatcherHelper.CheckBeginInvokeOnUIAsync(async () =>
            {
                // Retries while the file is locked (IOException) every 500 ms; any other error
                // ends the attempt without raising SettingsUpdated.
                while (true) 
                try
                {
                    if (Loader != null && Watcher != null)
                    {
                        // Apply PlotGUISettings
                        Loader.Invoke(Path.Combine(Watcher.Path, Watcher.Filter));
                    }
                    OnSettingsUpdated();
                    break;
                }
                catch (IOException)
                {
                    await Task.Delay(500);
                }
                catch (Exception _)
                {
                    break;
                }

                // Delay to avoid multiple invokes from a single file write/update
                await Task.Delay(1000);
                WatchUpdated = false;
            });
        }

        private static void OnWatcherError(object sender, ErrorEventArgs e)
        {
            // After a watcher error such as a buffer overflow changes may have been missed, so the
            // settings are loaded again.
            OnWatcherChanged(sender, new FileSystemEventArgs(WatcherChangeTypes.Changed, Watcher.Path, Watcher.Filter));
        }
        private static void OnSettingsUpdated()
        {
            SettingsUpdated?.Invoke();
        }
    }
}
