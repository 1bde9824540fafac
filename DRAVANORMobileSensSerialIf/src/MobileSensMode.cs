using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The firmware modes of a MobileSens device.
    /// </summary>
    public enum MobileSensMode
    {
        Boot,
        Service,
        Updater,
    }

    /// <summary>
    /// The <see cref="SerialIfMode"/> of each <see cref="MobileSensMode"/>; the device answers the same versions.
    /// </summary>
    public static class MobileSensModeHelpers
    {
        public static readonly SerialIfMode BootMode = SerialIfProtocol.BootMode;

        public static readonly SerialIfMode ServiceMode = new("Service", new VersionExt("MobSenS", 1, 0, 0, "SERV"), 0x01);

        public static readonly SerialIfMode UpdaterMode = new("Updater", new VersionExt("MobSenU", 1, 0, 0, "UPDT"), 0x02);

        public static SerialIfMode ToSerialIfMode(this MobileSensMode mode) => mode switch
        {
            MobileSensMode.Boot => BootMode,
            MobileSensMode.Service => ServiceMode,
            MobileSensMode.Updater => UpdaterMode,
            _ => throw new ArgumentOutOfRangeException(nameof(mode)),
        };

        /// <summary>
        /// The MobileSens mode of a SerialIf mode (matched by ID and version); null for none or an unknown mode.
        /// </summary>
        public static MobileSensMode? GetMobileSensMode(Maybe<SerialIfMode> mode)
        {
            if (mode.IsNothing)
            {
                return null;
            }
            foreach (MobileSensMode m in Enum.GetValues<MobileSensMode>())
            {
                if (m.ToSerialIfMode().Equals(mode.Value))
                {
                    return m;
                }
            }
            return null;
        }
    }
}
