using DRAVANOR.GUI;

namespace DRAVANOR.SerialIf.GUI
{
    /// <summary>
    /// View model for <see cref="SerialIfMode"/>.
    /// </summary>
    public class SerialIfModeViewModel
        : ViewModelBase
    {
        /// <summary>
        /// The <see cref="SerialIfMode"/> to be displayed.
        /// </summary>
        public SerialIfMode SerialIfMode { get; }

        /// <summary>
        /// The version is wrapped once here; Name and ID read through to the mode on each access.
        /// </summary>
        public SerialIfModeViewModel(SerialIfMode serialIfMode)
        {
            SerialIfMode = serialIfMode;
            Version = new VersionExtViewModel(serialIfMode.Version);
        }

        /// <inheritdoc cref="SerialIfMode.Name"/>
        public string Name => SerialIfMode.Name;

        /// <inheritdoc cref="SerialIfMode.Version"/>
        public VersionExtViewModel Version { get; }

        /// <inheritdoc cref="SerialIfMode.ID"/>
        public byte ID => SerialIfMode.ID;
    }
}
