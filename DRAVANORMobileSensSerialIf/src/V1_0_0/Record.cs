/*
 * Records that describe a recording and read its signal bytes. Each Signal reads its data and its
 * recording config from a BinaryReader, using its sizes to know how many bytes to take.
 * RecordDescr holds the recording's metadata. Record groups a descriptor, its signals and their
 * entries, and RecordData groups records with a config and sensors. The hand-written copy
 * constructors decide what a `with` expression copies: Header and DeviceFwVersion go through
 * Clone, and Record copies its descriptor, each signal and its entries.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    public record Signal
    {
        public Signal(ushort ID, ushort DataSize, ushort RecConfigSize)
        {
            this.ID = ID;
            this.DataSize = DataSize;
            this.RecConfigSize = RecConfigSize;
        }

        public ushort ID { get; init; }
        public ushort DataSize { get; init; }
        public ushort RecConfigSize { get; init; }
        public byte[]? Config { get; set; }

        /// <summary>
        /// The attribute lets the compiler treat Config as non-null in code that has checked
        /// IsConfigured is true.
        /// </summary>
        [MemberNotNullWhen(true, nameof(Config))]
        public bool IsConfigured => Config is not null;

        /// <summary>
        /// Each call moves the reader forward by DataSize bytes, or fewer at end of stream, so
        /// calls must follow the order of the data in the stream.
        /// </summary>
        public byte[] GetData(System.IO.BinaryReader reader)
            => reader.ReadBytes(DataSize);

        /// <summary>
        /// Config stays null until this runs, and a later call replaces it; at end of stream the
        /// array can be shorter than RecConfigSize.
        /// </summary>
        public void ReadRecConfig(System.IO.BinaryReader reader)
            => Config = reader.ReadBytes(RecConfigSize);

        /// <summary>
        /// Gives the positional form `var (id, dataSize, recConfigSize) = signal;`, leaving out
        /// Config.
        /// </summary>
        public void Deconstruct(out ushort ID, out ushort DataSize, out ushort RecConfigSize)
        {
            ID = this.ID;
            DataSize = this.DataSize;
            RecConfigSize = this.RecConfigSize;
        }
    }

    public record RecordDescr
    {
        public RecordDescr(Header Header, uint RecordTime, string DeviceSerial,
            VersionExt DeviceFwVersion, ushort MaxTriggerValue, ushort NumSignals,
            ushort RecordFreq_10thHz, ushort RecordNumber, ushort NumberOfEntries,
            ushort PreTriggerSamples, ushort InValidFlag, bool IncTemp, short Temp100thDeg)
        {
            this.Header = Header;
            this.RecordTime = RecordTime;
            this.DeviceSerial = DeviceSerial;
            this.DeviceFwVersion = DeviceFwVersion;
            this.MaxTriggerValue = MaxTriggerValue;
            this.NumSignals = NumSignals;
            this.RecordFreq_10thHz = RecordFreq_10thHz;
            this.RecordNumber = RecordNumber;
            this.NumberOfEntries = NumberOfEntries;
            this.PreTriggerSamples = PreTriggerSamples;
            this.InValidFlag = InValidFlag;
            this.IncTemp = IncTemp;
            this.Temp100thDeg = Temp100thDeg;
        }

        /// <summary>
        /// Replaces the compiler's copy constructor, so `with` on a descriptor runs this;
        /// DeviceSerial is an immutable string and is shared, not copied.
        /// </summary>
        protected RecordDescr(RecordDescr other)
        {
            Header = other.Header.Clone();
            DeviceSerial = other.DeviceSerial;
            DeviceFwVersion = other.DeviceFwVersion.Clone();
            RecordTime = other.RecordTime;
            MaxTriggerValue = other.MaxTriggerValue;
            NumSignals = other.NumSignals;
            RecordFreq_10thHz = other.RecordFreq_10thHz;
            RecordNumber = other.RecordNumber;
            NumberOfEntries = other.NumberOfEntries;
            PreTriggerSamples = other.PreTriggerSamples;
            InValidFlag = other.InValidFlag;
            IncTemp = other.IncTemp;
            Temp100thDeg = other.Temp100thDeg;
        }

        public Header Header { get; init; }
        public uint RecordTime { get; init; }
        public string DeviceSerial { get; init; }

        public VersionExt DeviceFwVersion { get; init; }

        public ushort MaxTriggerValue { get; init; }
        public ushort NumSignals { get; init; }

        public ushort RecordFreq_10thHz { get; init; }
        public ushort RecordNumber { get; init; }
        public ushort NumberOfEntries { get; init; }
        public ushort PreTriggerSamples { get; init; }

        public ushort InValidFlag { get; init; }
        public bool IncTemp { get; init; }
        public short Temp100thDeg { get; init; }

        /// <summary>
        /// Outputs follow the constructor's parameter order, so positional deconstruction matches
        /// construction.
        /// </summary>
        public void Deconstruct(out Header Header, out uint RecordTime, out string DeviceSerial,
            out VersionExt DeviceFwVersion, out ushort MaxTriggerValue, out ushort NumSignals,
            out ushort RecordFreq_10thHz, out ushort RecordNumber, out ushort NumberOfEntries,
            out ushort PreTriggerSamples, out ushort InValidFlag, out bool IncTemp, out short Temp100thDeg)
        {
            Header = this.Header;
            RecordTime = this.RecordTime;
            DeviceSerial = this.DeviceSerial;
            DeviceFwVersion = this.DeviceFwVersion;
            MaxTriggerValue = this.MaxTriggerValue;
            NumSignals = this.NumSignals;
            RecordFreq_10thHz = this.RecordFreq_10thHz;
            RecordNumber = this.RecordNumber;
            NumberOfEntries = this.NumberOfEntries;
            PreTriggerSamples = this.PreTriggerSamples;
            InValidFlag = this.InValidFlag;
            IncTemp = this.IncTemp;
            Temp100thDeg = this.Temp100thDeg;
        }
    }

    public record Record
    (
        RecordDescr Header,
        Signal[] Signals,
        byte[][][] Entries
    )
    {
        protected Record(Record other)
        {
            // `with { }` runs RecordDescr's protected copy constructor, so Header and
            // DeviceFwVersion go through their Clone methods.
            Header = other.Header with { };
            // Each signal gets the default record copy, so the new signal holds the same Config
            // array reference as the old one.
            Signals = other.Signals.Select(signal => signal with { }).ToArray();
            Entries = other.Entries.CloneDeep();
        }
    }

    /// <summary>
    /// Has no custom copy constructor, so `with` on it copies only the array references, not the
    /// arrays.
    /// </summary>
    public record RecordData
    (
        RecordConfig Config,
        SensorDescr[] Sensors,
        Record[] Records
    );
}
