using DRAVANOR.Device;

namespace DRAVANOR.GUI.Device
{
    /// <summary>
    /// Read-only view model of a <see cref="FirmwareInfo"/>; a missing info shows empty fields.
    /// </summary>
    public class FirmwareInfoViewModel : ViewModelBase
    {
        public FirmwareInfoViewModel(FirmwareInfo? model)
        {
            Model = model;
        }

        public FirmwareInfo? Model { get; }

        public string Name => Model?.Name ?? string.Empty;

        public string Device => Model?.Device ?? string.Empty;

        public string Version => Model?.Version ?? string.Empty;

        public string Date => Model?.Date ?? string.Empty;

        public string Time => Model?.Time ?? string.Empty;

        public string Revision => Model?.Revision ?? string.Empty;
    }
}
