/*
 * Exposes the major, minor and release numbers both as numbers and as strings for text input. Each
 * numeric setter passes SetProperty a callback that raises the notice for its string twin. Each
 * string setter parses the text and ignores input that does not fit the type, so invalid text
 * leaves the stored number unchanged.
 */
using System;

namespace DRAVANOR.GUI
{
    /// <summary>
    ///   ViewModel for a Version with major, minor and release number.
    /// </summary>
    public class VersionViewModel : ViewModelBase
    {
        private byte _Major;
        private byte _Minor;
        private UInt16 _Release;

        public VersionViewModel() : this(Version.Default)
        { }

        public VersionViewModel(Version model)
        {
            Set(model);
        }

        #region Properties
        public byte Major
        {
            get
            {
                return _Major;
            }
            set
            {
                // The callback also raises MajorS, keeping bindings to the string form in step
                // with the number.
                SetProperty(ref _Major, value, () =>
                {
                    OnPropertyChanged("MajorS");
                });
            }
        }
        public string MajorS
        {
            get
            {
                return Major.ToString();
            }
            set
            {
                // Text that is not a number or lies outside 0 to 255, such as "300" or "", is
                // ignored and Major keeps its value.
                if (!byte.TryParse(value, out byte result)) return;
                Major = result;
            }
        }

        public byte Minor
        {
            get
            {
                return _Minor;
            }
            set
            {
                SetProperty(ref _Minor, value, () =>
                {
                    OnPropertyChanged("MinorS");
                });
            }
        }
        public string MinorS
        {
            get
            {
                return Minor.ToString();
            }
            set
            {
                if (!byte.TryParse(value, out byte result)) return;
                Minor = result;
            }
        }

        public UInt16 Release
        {
            get
            {
                return _Release;
            }
            set
            {
                SetProperty(ref _Release, value, () =>
                {
                    OnPropertyChanged("ReleaseS");
                });
            }
        }
        public string ReleaseS
        {
            get
            {
                return Release.ToString();
            }
            set
            {
                // Release accepts 0 to 65535; for example, "70000" is ignored.
                if (!ushort.TryParse(value, out ushort result)) return;
                Release = result;
            }
        }
        #endregion

        public Version Version 
        { 
            get 
            {
                return new Version(Major, Minor, Release);
            } 
        }

        #region Methods
        /// <summary>
        /// The casts narrow each part to the width of its field, and the values go through the
        /// property setters so that change notices fire for both the numeric and the string forms.
        /// </summary>
        public void Set(Version version)
        {
            Major = (byte)version.Major;
            Minor = (byte)version.Minor;
            Release = (UInt16)version.Release;
        }
        #endregion
    }
}
