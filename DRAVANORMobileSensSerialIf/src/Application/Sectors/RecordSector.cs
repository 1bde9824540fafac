using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using System;
using System.Collections.Generic;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// Group sector 0x10 bundling one record: its info sector followed by its signal sectors.
    /// </summary>
    public class RecordSector : GroupSector
    {
        public RecordSector(RecordInfoSector info, RecordSignalSector[] signals)
        {
            Info = info;
            Signals = signals;
        }

        public override IEnumerable<Sector> SubSectors
        {
            get
            {
                // Yields Info first, then Signals in array order. The sequence is built anew on
                // each enumeration.
                yield return Info;

                foreach (RecordSignalSector subSector in Signals)
                {
                    yield return subSector;
                }
            }
        }

        public override byte Type => 0x10;
        public override ushort Version => 1;

        public RecordInfoSector Info { get; }
        public RecordSignalSector[] Signals { get; }
    }

    /// <summary>
    /// Sector 0x90 with a record's header data. SampleFreq is in hertz, converted from tenths by
    /// RecordConverter.
    /// </summary>
    public class RecordInfoSector : DataSector
    {
        public RecordInfoSector(string deviceSerial, VersionExt fwVersion, DateTime triggerTime, ushort triggerValue, ushort preTriggerSamples, float sampleFreq)
        {
            DeviceSerial = deviceSerial;
            FwVersion = fwVersion;
            TriggerTime = triggerTime;
            TriggerValue = triggerValue;
            PreTriggerSamples = preTriggerSamples;
            SampleFreq = sampleFreq;
        }

        public override byte Type => 0x90;

        public override ushort Version => 1;

        public string DeviceSerial { get; }

        public VersionExt FwVersion { get; }

        public DateTime TriggerTime { get; }
        /// <summary>
        /// amount of pre trigger samples included in the record
        /// At position 0 the pre-trigger.starts
        /// </summary>
        public ushort PreTriggerSamples { get; }
        /// <summary>
        /// Taken from the record's MaxTriggerValue.
        /// </summary>
        public ushort TriggerValue { get; }
        public float SampleFreq { get; }

    }

    /// <summary>
    /// Sector 0x91 for one axis or channel. A multi-axis sensor yields one sector per axis, told
    /// apart by AxisIdx. Data holds one array of DataSize bytes per sample, such as 4-byte floats
    /// for acceleration or 2-byte Int16 values for the ramp.
    /// </summary>
    public class RecordSignalSector : DataSector
    {
        public RecordSignalSector(ushort iD, BaseUnits sIUnit, string sensorName, string channelName, string axisName, byte axisIdx, BaseType dataType, byte dataSize, byte[][] data)
        {
            ID = iD;
            SIUnit = sIUnit;
            SensorName = sensorName;
            ChannelName = channelName;
            AxisName = axisName;
            AxisIdx = axisIdx;
            DataType = dataType;
            DataSize = dataSize;
            Data = data;
        }

        public override byte Type => 0x91;

        public override ushort Version => 1;

        /// <summary>
        /// Sensor Signal Number
        /// </summary>
        public ushort ID { get; }
        /// <summary>
        /// SI Einheit
        /// </summary>
        public BaseUnits SIUnit { get; }
        /// <summary>
        /// KanalName of the Sensor
        /// </summary>
        public string SensorName { get; }
        /// <summary>
        /// Channelname of the Ssensor
        /// </summary>
        public string ChannelName { get; }
        /// <summary>
        /// if there are more than one Axis ever Axis gets a name
        /// </summary>
        public string AxisName { get; }
        /// <summary>
        /// If it more than one Axis they were combined to one DataSector with this index
        /// </summary>
        public byte AxisIdx { get; }
        /// <summary>
        /// Data Type of the datapoints
        /// </summary>
        public BaseType DataType { get; }
        /// <summary>
        /// Datasize of these Datapoints
        /// </summary>
        public byte DataSize { get; }
        /// <summary>
        /// the axis raw datapoints
        /// the length of this Array should match the Sample Frequency
        /// if there are more then one axis there will be soo many 
        /// RecordSignalSectors as axis channels
        /// </summary>
        public byte[][] Data { get; }
    }

    /// <summary>
    /// Sector 0x92 carrying the record feature's raw bytes unchanged.
    /// </summary>
    public class RecordRawSector : BinSector
    {
        public RecordRawSector(byte[] data) : base(data) { }
        public override byte Type => 0x92;

        public override ushort Version => 1;
    }
}
