/*
 * Turns record sectors into objects and back: a record group of type 0x10 gathers one info sector
 * and any number of signal sectors, each read and written field by field in the order the class
 * summary gives. The group factory asks RecordGetSubSectorFactory for the factory of each
 * sub-sector type and hands the parsed sub-sectors to RecordCreate. Each read method must consume
 * exactly the bytes its matching Write produces, or every later sector in the stream is read from
 * the wrong place.
 */
using DRAVANOR.Device;
using DRAVANOR.Device.Sectors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRAVANOR.MobileSens.SerialIf.Application.Sectors
{
    /// <summary>
    /// Reads and writes the record sectors. Payloads (little endian, strings as UTF-8 structs):
    /// <code>
    /// 0x90 info:   DeviceSerial, VersionExt FwVersion (16), u32 TriggerTime (Y2K), u16 TriggerValue,
    ///              u16 PreTriggerSamples, float32 SampleFreq (Hz)
    /// 0x91 signal: u16 ID, u8 SIUnit, SensorName, ChannelName, AxisName, u8 AxisIdx, u8 DataType,
    ///              u8 DataSize, u32 sample count, count × DataSize bytes
    /// 0x92 raw:    the record memory image
    /// </code>
    /// </summary>
    public static class RecordSectorFactory
    {
        public static readonly DataSectorFactory<RecordInfoSector> RecordInfo
            = new((byte)RecordSectorTypes.RecordInfo, ReadRecordInfo, Write);

        public static readonly DataSectorFactory<RecordSignalSector> RecordSignal
            = new((byte)RecordSectorTypes.RecordSignal, ReadRecordSignal, Write);

        public static readonly GroupSectorFactory<RecordSector> RecordFactory
            = new((byte)RecordSectorTypes.Record, RecordGetSubSectorFactory, RecordCreate);

        public static readonly DataSectorFactory<RecordRawSector> RecordRaw
            = new BinSectorFactor<RecordRawSector>((byte)RecordSectorTypes.RecordRaw);

        /// <summary>
        /// Only info (0x90) and signal (0x91) may sit inside a record group; any other type, the
        /// raw type 0x92 included, throws.
        /// </summary>
        private static ISectorFactory RecordGetSubSectorFactory(byte type) => type switch
        {
            (byte)RecordSectorTypes.RecordInfo => RecordInfo,
            (byte)RecordSectorTypes.RecordSignal => RecordSignal,
            _ => throw new ArgumentException("Unexpected SectorType in Record-Sector"),
        };

        private static RecordSector RecordCreate(SectorHeader header, IEnumerable<Sector> sectors)
        {
            // Materialized once so both OfType passes see the same sectors without enumerating the
            // source twice.
            Sector[] subs = sectors.ToArray();
            // Needs exactly one info sector: none throws ArgumentException, and more than one
            // makes SingleOrDefault throw InvalidOperationException. Signal sectors keep the order
            // they were read in.
            RecordInfoSector info = subs.OfType<RecordInfoSector>().SingleOrDefault()
                ?? throw new ArgumentException("Missing Record-Info-Sector");
            return new RecordSector(info, subs.OfType<RecordSignalSector>().ToArray());
        }

        private static RecordInfoSector ReadRecordInfo(BinaryReader reader, SectorHeader header)
        {
            string deviceSerial = reader.ReadUTF8StructAsString();
            // The firmware version is a fixed block of VersionExt.Size bytes, so it needs no
            // length prefix.
            VersionExt fwVersion = new(reader.ReadBytes(VersionExt.Size));
            DateTime triggerTime = reader.ReadFromY2KTimestamp();
            ushort triggerValue = reader.ReadUInt16();
            ushort preTriggerSamples = reader.ReadUInt16();
            float sampleFreq = reader.ReadSingle();
            return new RecordInfoSector(deviceSerial, fwVersion, triggerTime, triggerValue, preTriggerSamples, sampleFreq);
        }

        /// <summary>
        /// Field order mirrors ReadRecordInfo; the two Write overloads are picked by sector type
        /// when the factory fields are built.
        /// </summary>
        private static void Write(BinaryWriter writer, RecordInfoSector sector)
        {
            writer.WriteAsUTF8Struct(sector.DeviceSerial);
            writer.Write(sector.FwVersion);
            writer.WriteAsY2KTimestamp(sector.TriggerTime);
            writer.Write(sector.TriggerValue);
            writer.Write(sector.PreTriggerSamples);
            writer.Write(sector.SampleFreq);
        }

        private static RecordSignalSector ReadRecordSignal(BinaryReader reader, SectorHeader header)
        {
            ushort id = reader.ReadUInt16();
            BaseUnits unit = reader.ReadBaseUnit();
            string sensorName = reader.ReadUTF8StructAsString();
            string channelName = reader.ReadUTF8StructAsString();
            string axisName = reader.ReadUTF8StructAsString();
            byte axisIdx = reader.ReadByte();
            BaseType dataType = reader.ReadBaseType();
            byte dataSize = reader.ReadByte();
            // The u32 count sets how many samples follow, each DataSize bytes long, so with count
            // 3 and DataSize 2 the signal data is 6 bytes after the count.
            byte[][] data = new byte[reader.ReadUInt32()][];
            for (int i = 0; i < data.Length; i++)
            { data[i] = reader.ReadBytes(dataSize); }
            return new RecordSignalSector(id, unit, sensorName, channelName, axisName, axisIdx, dataType, dataSize, data);
        }

        private static void Write(BinaryWriter writer, RecordSignalSector sector)
        {
            writer.Write(sector.ID);
            writer.Write(sector.SIUnit);
            writer.WriteAsUTF8Struct(sector.SensorName);
            writer.WriteAsUTF8Struct(sector.ChannelName);
            writer.WriteAsUTF8Struct(sector.AxisName);
            writer.Write(sector.AxisIdx);
            writer.Write(sector.DataType);
            writer.Write(sector.DataSize);
            writer.Write((uint)sector.Data.Length);
            // Exactly DataSize bytes of each sample are written: a longer sample is cut, and a
            // shorter one makes BinaryWriter throw.
            foreach (byte[] sample in sector.Data)
            { writer.Write(sample, 0, sector.DataSize); }
        }
    }
}
