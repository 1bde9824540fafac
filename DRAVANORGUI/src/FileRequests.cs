/*
 * Static helpers, for Windows only, that wrap the Windows Forms folder, open and save dialogs.
 * Each helper seeds the dialog from an optional path, shows it modally, and returns the chosen
 * path, or null when the user does not confirm with OK. The Async variants show the same dialog
 * synchronously and return an already completed task.
 */
using System.IO;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRAVANOR.GUI
{
    [SupportedOSPlatform("windows")]
    public static class FileRequests
    {
		/// <summary>
		/// The path is treated as a file path, so for C:\data\a.txt the folder C:\data is
		/// preselected. GetDirectoryName yields null for a root such as C:\, hence the fallback to
		/// an empty string.
		/// </summary>
		public static string OpenFolder(string path = null) {
			var d = new FolderBrowserDialog() {
				SelectedPath = path == null ? "" : Path.GetDirectoryName(path) ?? ""
			};
			if (d.ShowDialog() != DialogResult.OK) { return null; }
			return d.SelectedPath;
		}

		/// <summary>
		/// Only a single existing file can be picked, and a null filter shows all files. A path is
		/// split into start folder and suggested file name, so C:\data\a.txt gives C:\data and
		/// a.txt.
		/// </summary>
		public static string OpenFile(string path = null, string filter = null, IString title = null) {
				OpenFileDialog d = new() {
					Title = title?.Value ?? "Select a File...",
					Multiselect = false,
					CheckPathExists = true,
					CheckFileExists = true,
					Filter = filter ?? "All files (*.*)|*.*",
					FilterIndex = 1,
					InitialDirectory = path != null ? Path.GetDirectoryName(path) : null,
					FileName = path != null ? Path.GetFileName(path) : null
				};
  
				if (d.ShowDialog() != DialogResult.OK) { return null; }
				return d.FileName;
		}

	    public static Task<string> OpenFileAsync(string path = null, string filter = null, IString title = null) {
		    OpenFileDialog d = new() {
			    Title = title?.Value ?? "Select a File...",
			    Multiselect = false,
			    CheckPathExists = true,
			    CheckFileExists = true,
			    Filter = filter ?? "All files (*.*)|*.*",
			    FilterIndex = 1,
			    InitialDirectory = path != null ? Path.GetDirectoryName(path) : null,
			    FileName = path != null ? Path.GetFileName(path) : null
		    };
	  
		    if (d.ShowDialog() != DialogResult.OK) { return Task.FromResult<string>(null); }
		    return Task.FromResult(d.FileName);
	    }

        /// <summary>
        /// Accepts names of files that do not exist yet, and keeps the save dialog's default
        /// overwrite prompt.
        /// </summary>
        public static string NewFile(string path = null, string filter =null, IString title = null) {
			SaveFileDialog d = new() {
					Title = title?.Value ?? "Select a File...",
                    CheckPathExists = true,
                    CheckFileExists = false,                    
                    Filter = filter ?? "All files (*.*)|*.*",
                    FilterIndex = 1,
                    InitialDirectory = path != null ? Path.GetDirectoryName(path) : null,
                    FileName = path != null ? Path.GetFileName(path) : null
				};

			if (d.ShowDialog() != DialogResult.OK) { return null; }
			return d.FileName;		
		}

        public static Task<string> NewFileAsync(string path = null, string filter = null, IString title = null) {
            SaveFileDialog d = new() {
                Title = title?.Value ?? "Select a File...",
                CheckPathExists = true,
                CheckFileExists = false,
                Filter = filter ?? "All files (*.*)|*.*",
                FilterIndex = 1,
                InitialDirectory = path != null ? Path.GetDirectoryName(path) : null,
                FileName = path != null ? Path.GetFileName(path) : null
            };

            if (d.ShowDialog() != DialogResult.OK) { return Task.FromResult<string>(null); }
            return Task.FromResult(d.FileName);
        }

        /// <summary>
        /// Same as NewFile but with OverwritePrompt off, so an existing file is returned without
        /// asking the user to confirm.
        /// </summary>
        public static string SaveFile(string path = null, string filter = null, IString title = null) {
			SaveFileDialog d = new() {
				Title = title?.Value ?? "Select a File...",
				CheckPathExists = true,
				CheckFileExists = false,
				Filter = filter ?? "All files (*.*)|*.*",
				FilterIndex = 1,
				InitialDirectory = path != null ? Path.GetDirectoryName(path) : null,
				FileName = path != null ? Path.GetFileName(path) : null,
                OverwritePrompt = false
            };

			if (d.ShowDialog() != DialogResult.OK) { return null; }
			return d.FileName;		
		}
	}
}
