/*
 * Editable view model for a serial, a version and an extension string, with the version numbers
 * handed to a nested VersionViewModel. Version and VersionExt build new model objects from the
 * current fields on each read, so edits never flow back into the model passed in.
 */
using System;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///   ViewModel for a VersionExt with serial, version and extension.
    /// </summary>
    public class VersionExtViewModel : ViewModelBase
    {
        #region VersionViewModel
        private string _Serial = string.Empty;
        private string _Ext = string.Empty;

        public VersionExtViewModel():this(VersionExt.Default)
        { }

        public VersionExtViewModel(VersionExt model)
        {
            // VersionVM must exist before Set runs, because Set forwards the version to it.
            VersionVM = new VersionViewModel(model.Version);
            Set(model);
        }

        // Special ViewModel for sub data
        public VersionViewModel VersionVM { get; }

        public Version Version { get { return new Version(VersionVM.Major, VersionVM.Minor, VersionVM.Release); } }

        public VersionExt VersionExt { get { return new VersionExt(Serial, Version, Ext); } }

        public void Set(VersionExt version)
        {
            Serial = version.Serial;
            VersionVM.Set(version.Version);
            Ext = version.Ext;
        }

        #endregion

        #region Properties
        public string Serial
        {
            get
            {
                return _Serial;
            }
            set
            {
                // A value longer than 8 characters is silently dropped and the old serial is kept;
                // a null value throws here.
                if (value.Length > 8) return;
                SetProperty(ref _Serial, value);
            }
        }

        public string Ext 
        { 
            get
            { 
                return _Ext; 
            } 
            set 
            {
                // Extensions are limited to 4 characters the same way.
                if (value.Length > 4) return;
                SetProperty(ref _Ext, value);
            }
        }
        #endregion
    }
}
