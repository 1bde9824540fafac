namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// Sector types of records (the group 0x10 and its sub-sectors; the raw record image sits in the
    /// device data group 0x30).
    /// </summary>
    public enum RecordSectorTypes : byte
    {
        Record = 0x10,
        RecordInfo = 0x90,
        RecordSignal = 0x91,
        RecordRaw = 0x92,
    }

    public enum StatisticSectorTypes : byte
    {
        /// <summary>Group of the statistic logs as value tables.</summary>
        Statistic = 0x20,
        /// <summary>The statistics image as read from the device.</summary>
        StatisticRaw = 0xA0,
    }

    public enum CounterSectorType : byte
    {
        /// <summary>A titled set of counters.</summary>
        Counter = 0x22,
        /// <summary>The counters block as read from the device.</summary>
        CounterRaw = 0xA2,
        /// <summary>The long-term-log image as read from the device.</summary>
        LTL = 0xA4,
    }

    public enum SelronexLogAnlSectorTypes : byte
    {
        /// <summary>Group of the long-term-log entries.</summary>
        LTL = 0x24,
        /// <summary>One long-term-log record: a value table of each log.</summary>
        LTLEnty = 0x25,
    }

    public enum DeviceInfoSectorTypes : byte
    {
        DeviceInfo = 0x40,
        ConfigInfo = 0x41,
        FirmwareInfo = 0x42,
        FactoryDataInfo = 0x43,
        UserDataInfo = 0x44,
    }

    public enum DeviceVersionSectorTypes : byte
    {
        DeviceVersion = 0xB0,
    }
}
