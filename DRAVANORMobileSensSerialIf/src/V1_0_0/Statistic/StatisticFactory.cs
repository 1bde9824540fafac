/*
 * Decodes statistic logs read with the STAT header into typed values, display headers and entry
 * names. StatisticFactory supplies the LogDataConverter callbacks: ParseValue picks a reader by
 * value ID, CreateLogHeader picks the matching display header, and Name labels entries by entry
 * ID. Each value class ties a byte ID to its reader, its 'S'/'V' handle and its header, and that
 * header has to describe the type the reader returns. Value IDs without a class are read and shown
 * through UndefData, and unknown entries are named through UndefEntry.
 */
namespace DRAVANOR.MobileSens.SerialIf.V1_0_0.Statistic {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using DRAVANOR.Device;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
    using DRAVANOR.MobileSens.SerialIf.V1_0_0.Log;

    using Log = DRAVANOR.Device.Log;
    using LogHeader = DRAVANOR.Device.LogHeader;

    /// <summary>
    /// Uses the same handle layout as the LTL handler but with module byte 'S', so statistic and
    /// LTL IDs of equal number differ in their module byte.
    /// </summary>
    public static class StatisticIDHandler {

        public const byte Module = (byte)'S';
        public const byte EntryGroup = (byte)'E';
        public const byte ValueGroup = (byte)'V';

        public static UInt32Handle EntryHandle(ushort id) => new UInt32Handle(Module, EntryGroup, id);
        public static UInt32Handle ValueHandle(byte id) => new UInt32Handle(Module, ValueGroup, id);
    }

    public static class StatisticFactory {

        private static LogDataConverter Converter() => new LogDataConverter(
            new LogConverter(ParseValue, Name),
            StatisticIDHandler.EntryHandle,
            StatisticIDHandler.ValueHandle,
            CreateLogHeader);

        /// <summary>
        /// Unlike the LTL variant, there is no empty-stream shortcut here: an empty stream goes
        /// straight to LogIOHelper.ParseLog.
        /// </summary>
        public static Result<StatisticLog[], IString> ParseStatisticLogs(this Stream stream) {
            LogDataConverter conv = Converter();

            return LogIOHelper.ParseLog(stream, StatsiticIOHelper.StatHeader, conv.converter)
                .OnOk(v => LogFactory.CreateLogs(conv, v));
        }

        /// <summary>
        /// Parses with the STAT header and the statistic value parsers.
        /// </summary>
        public static Result<LogData, IString> ParseLog(Stream stream) {
            return LogIOHelper.ParseLog(stream, StatsiticIOHelper.StatHeader, Converter().converter);
        }

        /// <summary>
        /// Every ID handled here needs a matching arm in CreateLogHeader. Without one, the value
        /// would be read by its own parser but shown through the UndefData header. Unknown IDs are
        /// read with the descriptor's ValueSize.
        /// </summary>
        public static object ParseValue(BinaryReader reader, LogValueDescr value) {
            return value.ID switch {
                TimestampY2K.ID => TimestampY2K.Parse(reader),
                DeviceStateEvent.ID => DeviceStateEvent.Parse(reader),
                TriggerLevel.ID => TriggerLevel.Parse(reader),
                DummyLenData.ID => DummyLenData.Parse(reader),
                DeletedID.ID => DeletedID.Parse(reader),
                _ => UndefData.Parse(reader, value.ValueSize),
            };
        }

        public static LogHeader CreateLogHeader(LogValueDescr valueDescr) {
            return valueDescr.ID switch {
                TimestampY2K.ID => TimestampY2K.LogHeader(),
                DeviceStateEvent.ID => DeviceStateEvent.LogHeader(),
                TriggerLevel.ID => TriggerLevel.LogHeader(),
                DummyLenData.ID => DummyLenData.LogHeader(),
                DeletedID.ID => DeletedID.LogHeader(),
                _ => UndefData.LogHeader(valueDescr.ValueSize, valueDescr.ID)
            };
        }

        /// <summary>
        /// Entry IDs form a number space separate from value IDs. For example, entry 1 is
        /// RecordSaved while value ID 1 is DeviceStateEvent. Entry 0xDD is named Dummy.
        /// </summary>
        public static string Name(LogEntryDescr descr) {
            return descr.ID switch {
                0 => "DeviceState",
                1 => "RecordSaved",
                0xDD => "Dummy",
                2 => "Deleted",
                _ => UndefEntry.Name(descr.ID),
            };
        }
    }

    /// <summary>
    /// Has the same layout as the LTL timestamp, but its handle uses the statistic module byte.
    /// </summary>
    public static class TimestampY2K {
        public const byte ID = 0x00;
        public static object Parse(BinaryReader reader) => reader.ReadUInt32();
        public static string Name => "DateTime";
        public static UInt32Handle Handle() {
            return StatisticIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }
        public static LogHeader LogHeader() => new LogHeaderTimestamp(IDName());
    }

    public static class DeviceStateEvent {

        /// <summary>
        /// The values are the raw byte codes stored in a DeviceState value. Init failures and the
        /// I2C bus reset occupy 0x70 to 0x7C.
        /// </summary>
        public enum eDeviceStateEvent {
            PowerOnReset = 0x00,
            WDTReset = 0x01,
            ResetToAppl = 0x10,
            WakeUpAcc = 0x11,
            Sleep = 0x20,
            ResetToService = 0x30,
            TimeSet = 0x40,
            ConfigChanged = 0x50,
            FwUpdated = 0x60,
            InitFailed_SUPC = 0x70,
            InitFailed_SPI = 0x71,
            InitFailed_Flash = 0x72,
            InitFailed_Acc = 0x73,
            InitFailed_Ramp = 0x74,
            InitFailed_I2C = 0x75,
            InitFailed_RTC = 0x76,
            InitFailed_Power = 0x77,
            InitFailed_Record = 0x78,
            InitFailed_Statistic = 0x79,
            BusReset_I2C = 0x7A,
            InitFailed_Temperature = 0x7B,
            InitFailed_LTL = 0x7C,
            Unspecified = 0xFF,
        }

        public const byte ID = 1;

        public static string Name => "DeviceState";

        public static UInt32Handle Handle() {
            return StatisticIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }

        /// <summary>
        /// Formats an unmapped code as two uppercase hex digits, so 0x8A gives "Unspecified[0x8A]".
        /// </summary>
        private static string UnspecifiedValue(byte src) {
            return $"Unspecified[0x{src:X2}]";
        }

        public static string DeviceStateString(eDeviceStateEvent src) {
            return MapToDeviceStateString(src);
        }

        /// <summary>
        /// This is the byte-to-text map given to the header. Any byte is accepted, because casting
        /// to the enum does not check that the value is defined.
        /// </summary>
        private static string MapToDeviceStateString(byte src) {
            return MapToDeviceStateString((eDeviceStateEvent)src);
        }

        /// <summary>
        /// Unspecified (0xFF) has no arm of its own, so it falls to the default and reads
        /// "Unspecified[0xFF]". Any undefined code, such as 0x12, ends up the same way.
        /// </summary>
        private static string MapToDeviceStateString(eDeviceStateEvent src) {
            return src switch {
                eDeviceStateEvent.PowerOnReset => "Power on Reset",
                eDeviceStateEvent.WDTReset => "WDT Reset",
                eDeviceStateEvent.ResetToAppl => "Reset to Appl",
                eDeviceStateEvent.WakeUpAcc => "Wake Up Acc",
                eDeviceStateEvent.Sleep => "Sleep",
                eDeviceStateEvent.ResetToService => "Reset to Service",
                eDeviceStateEvent.TimeSet => "Device Data/Time set",
                eDeviceStateEvent.ConfigChanged => "Config has changed",
                eDeviceStateEvent.FwUpdated => "Firmware updated",
                eDeviceStateEvent.InitFailed_SUPC => "Failed to Init SUPC-Driver",
                eDeviceStateEvent.InitFailed_SPI => "Failed to Init SPI-Driver",
                eDeviceStateEvent.InitFailed_Flash => "Failed to Init ExtFlash-Driver",
                eDeviceStateEvent.InitFailed_Acc => "Failed to Init Acc-Sensor",
                eDeviceStateEvent.InitFailed_Ramp => "Failed to Init Ramp-Sensor",
                eDeviceStateEvent.InitFailed_I2C => "Failed to Init I2C-Driver",
                eDeviceStateEvent.InitFailed_RTC => "Failed to Init ExtRTC-Driver",
                eDeviceStateEvent.InitFailed_Power => "Failed to Init Power-Driver",
                eDeviceStateEvent.InitFailed_Record => "Failed to Init Record-Module",
                eDeviceStateEvent.InitFailed_Statistic => "Failed to Init Statistic-Module",
                eDeviceStateEvent.BusReset_I2C => "I2C-Bus-Reset",
                eDeviceStateEvent.InitFailed_Temperature => "Failed to Init Temperature-Sensor",
                eDeviceStateEvent.InitFailed_LTL => "Failed to Init LTL-Module",
                _ => UnspecifiedValue((byte)src),
            };
        }

        /// <summary>
        /// Reads one raw byte. The header receives MapToDeviceStateString to display it.
        /// </summary>
        public static object Parse(BinaryReader reader) => reader.ReadByte();

        public static LogHeader LogHeader() => new LogHeaderStringMap(IDName(), MapToDeviceStateString);
    }

    public static class TriggerLevel {
        public const byte ID = 2;
        public static object Parse(BinaryReader reader) => reader.ReadByte();
        public static string Name => "TriggerValue";
        public static UInt32Handle Handle() {
            return StatisticIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }
        /// <summary>
        /// Hex = true and Signed = false match the unsigned byte that Parse reads.
        /// </summary>
        public static LogHeaderInt.Config IntHeaderConfig() {
            return new LogHeaderInt.Config() { Div = 1, Mul = 1, Precision = 1, Hex = true, Signed = false, };
        }
        public static LogHeader LogHeader() => new LogHeaderInt(IDName(), "", 1, IntHeaderConfig());
    }

    public static class DeletedID {

        /// <summary>
        /// Codes are grouped by high nibble per target: 0x1_ records, 0x2_ counters, 0x3_
        /// statistics and 0x4_ alarm state. A low nibble of F marks the automatic variant.
        /// </summary>
        public enum eDeletedID {
            Unknown = 0x00,
            Records = 0x10,
            RecordsAuto = 0x1F,
            Counters = 0x20,
            CountersOne = 0x21,
            CountersHalf = 0x22,
            CountersPenultimate = 0x23,
            CountersCurrent = 0x24,
            CountersAuto = 0x2F,
            Statistics = 0x30,
            StatisticsOne = 0x31,
            StatisticsHalf = 0x32,
            StatisticsPenultimate = 0x33,
            StatisticsCurrent = 0x34,
            StatisticsAuto = 0x3F,
            AlarmState = 0x40,
            AlarmStateOne = 0x41,
            AlarmStateHalf = 0x42,
            AlarmStatePenultimate = 0x43,
            AlarmStateCurrent = 0x44,
            AlarmStateAuto = 0x4F,
        }

        /// <summary>
        /// Value ID 3, while Name uses entry ID 2 for Deleted, because value IDs and entry IDs are
        /// matched separately.
        /// </summary>
        public const byte ID = 0x03;
        public static string Name => nameof(DeletedID);
        public static UInt32Handle Handle() {
            return StatisticIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }

        private static string UnspecifiedValue(byte src) {
            return $"Unspecified[0x{src:X2}]";
        }

        /// <summary>
        /// Enum.GetName returns null for an undefined value, so defined codes give their member
        /// name and all others give the hex fallback.
        /// </summary>
        public static string WakeUpSourceString(eDeletedID src) {
            return Enum.GetName(src) ?? UnspecifiedValue((byte)src);
        }

        /// <summary>
        /// This is the display text map given to the header. For example, 0x22 becomes "Counters
        /// half of all Sections" and 0x25 becomes "Unspecified[0x25]".
        /// </summary>
        private static string MapToDeleteIDString(byte src) {
            return (eDeletedID)src switch {
                eDeletedID.Unknown => "Unknown",
                eDeletedID.Records => "Record",
                eDeletedID.RecordsAuto => "Record(auto)",
                eDeletedID.Counters => "Counters",
                eDeletedID.CountersOne => "Counters next Section",
                eDeletedID.CountersHalf => "Counters half of all Sections",
                eDeletedID.CountersPenultimate => "Counters all but last",
                eDeletedID.CountersCurrent => "Counters current",
                eDeletedID.CountersAuto => "Counter(auto)",
                eDeletedID.Statistics => "Statistics",
                eDeletedID.StatisticsOne => "Statistics next Section",
                eDeletedID.StatisticsHalf => "Statistics half of all Sections",
                eDeletedID.StatisticsPenultimate => "Statistics all but last",
                eDeletedID.StatisticsCurrent => "Statistics current",
                eDeletedID.StatisticsAuto => "Statistics(auto)",
                eDeletedID.AlarmState => "Alarm-State",
                eDeletedID.AlarmStateOne => "Alarm-State next Section",
                eDeletedID.AlarmStateHalf => "Alarm-State half of all Sections",
                eDeletedID.AlarmStatePenultimate => "Alarm-State all but last",
                eDeletedID.AlarmStateCurrent => "Alarm-State current",
                eDeletedID.AlarmStateAuto => "Alarm-State(auto)",
                _ => UnspecifiedValue(src),
            };
        }

        public static object Parse(BinaryReader reader) => reader.ReadByte();

        public static LogHeader LogHeader() => new LogHeaderStringMap(IDName(), MapToDeleteIDString);
    }

    public static class DummyLenData {
        /// <summary>
        /// Value ID 0xDD, the same number that Name uses for the Dummy entry.
        /// </summary>
        public const byte ID = 0xDD;

        /// <summary>
        /// The value is length-prefixed: a little-endian UInt16 length, then that many bytes, so a
        /// prefix of 05 00 reads five bytes. ReadBytes returns fewer bytes if the stream ends
        /// early, which yields a shorter string.
        /// </summary>
        public static object Parse(BinaryReader reader) {
            ushort len = reader.ReadUInt16();
            byte[] raw = reader.ReadBytes(len);
            return Encoding.ASCII.GetString(raw);
        }
        public static string Name => "DummyData";
        public static UInt32Handle Handle() {
            return StatisticIDHandler.ValueHandle(ID);
        }
        public static IDString IDName() {
            return new IDString(Handle(), Name, true);
        }
        public static LogHeader LogHeader() => new LogHeaderLenString(IDName(), Encoding.UTF8);
    }
}
