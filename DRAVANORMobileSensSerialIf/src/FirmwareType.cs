namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// What a firmware image is for; the value is the ID of the mode the image runs as.
    /// </summary>
    public enum FirmwareType : byte
    {
        /// <summary>The application, run in service mode.</summary>
        Application = 0x01,
        /// <summary>The updater, run in updater mode.</summary>
        Updater = 0x02,
    }

    public static class FirmwareTypeHelpers
    {
        public static string GetName(FirmwareType type) => type switch
        {
            FirmwareType.Application => "Application",
            FirmwareType.Updater => "Updater",
            _ => $"Unknown ({(byte)type:X2})",
        };
    }
}
