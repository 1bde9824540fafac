/*
 * Serializes and parses the factory data block of a device and moves it over the serial
 * application protocol. Writing emits a DeviceDataHeader tagged 2.0.0, then the payload fields,
 * then patches the measured payload size into the header. Reading takes the header and picks a
 * version-specific field layout, testing newest first. Over the protocol, the 10-byte header is
 * fetched first and the block is then read again at full length and parsed from a span. Older
 * layouts fill their missing strings with empty text and DeviceFlags with uint.MaxValue, and the
 * flag helpers build and test the temperature-sensor bit of DeviceFlags.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

public static class DeviceDataFactoryHelpers 
{
    // DeviceFlags
    /// <summary>
    /// Bitpos for DisabledTempSensor
    /// </summary>
    public const uint DeviceFlags_DisableTemp_Bitpos                = 0b0;
    /// <summary>
    /// Bitmask for DisabledTempSensor
    /// </summary>
    public const uint DeviceFlags_DisableTemp_Bitflag               = 0b1;
    /// <summary>
    /// Reserved Bitmask - never use this bits
    /// </summary>
    public const uint DeviceFlags_Reserved_Bitflag                  = 0b1111_1111_1111_1111_1111_1111_1111_1110;

    #region Serialize / Deserialize (Dto)

    /// <summary>
    /// Write the data as raw data -> current newest serialization protocol
    /// </summary>
    public static byte[] ToRaw(this DeviceDataFactory data)
    {
        using MemoryStream stream = new MemoryStream();
        using BinaryWriter writer = new BinaryWriter(stream);

        // This binds to the header-writing Write(BinaryWriter, DeviceDataFactory) overload, so the
        // bytes returned are header plus payload. ToDeviceDataFactory reads that form back.
        writer.Write(data);

        return stream.ToArray();
    }

    public static DeviceDataFactory? ToDeviceDataFactory(this byte[] data)
    {
        using MemoryStream stream = new MemoryStream(data);
        using BinaryReader reader = new BinaryReader(stream);
        
        return reader.ReadDeviceDataFactory();
    }

    public static DeviceDataFactory? ReadDeviceDataFactory(this BinaryReader reader) 
    {
        // A null header gives null instead of an exception. A header that matches none of the
        // three known versions ends in the generic Exception below.
        var header = reader.ReadDeviceDataHeader();
        if (header is null)
            return null;
        if (header.IsValid(DeviceDataFactory.DefaultVHeader_2_0_0))
            return reader.ReadDeviceDataFactory_V2_0_0();
        if(header.IsValid(DeviceDataFactory.DefaultVHeader_1_1_0))
            return reader.ReadDeviceDataFactory_V1_1_0();
        if (header.IsValid(DeviceDataFactory.DefaultVHeader_1_0_1))
            return reader.ReadDeviceDataFactory_V1_0_1();

        throw new Exception("Invalid Header Version");
    }

    public static void Write(this BinaryWriter writer, DeviceDataFactory data) 
    {
        // The header goes out first with 0 as its second value and reports where its size field
        // lies. The payload length is known only after the fields are written, so WriteDataSize
        // then puts it at dataSizePos.
        DeviceDataHeader header = new DeviceDataHeader(DeviceDataFactory.DefaultVHeader_2_0_0, 0x00);

        DeviceDataHeaderHelpers.Write(writer, header, out var dataSizePos);
        writer.Write(data, out var dataSize);

        DeviceDataHeaderHelpers.WriteDataSize(writer, dataSizePos, dataSize);
    }

    /// <summary>
    /// Write an empty DeviceDataFactory to the given writer
    /// </summary>
    /// <param name="writer"></param>
    public static void WriteEmptyDeviceFactoryData(this BinaryWriter writer) 
    {
        // Only the header is written. With no payload and no WriteDataSize call, the size stays at
        // the value the header was written with.
        DeviceDataHeader header = new DeviceDataHeader(DeviceDataFactory.DefaultVHeader_2_0_0, 0x00);

        DeviceDataHeaderHelpers.Write(writer, header, out _);
    }

    public static void Write(this BinaryWriter writer, DeviceDataFactory data, out ushort dataSize)
    {
        // The size is the distance between the stream positions before and after the fields. The
        // cast to ushort keeps only the low 16 bits of that distance.
        long dataStartPos = writer.BaseStream.Position;

        // This field order must match ReadDeviceDataFactory_V2_0_0 and
        // GetDeviceDataFactory_V2_0_0, which read the same sequence positionally.
        writer.Write(data.DeviceFlags);
        writer.WriteLenString(data.SerialNumber, LenStringConverter.LenUInt16, Encoding.UTF8);
        writer.WriteLenString(data.TrackingNumber, LenStringConverter.LenUInt16, Encoding.UTF8);
        Y2KTimeTools.WriteAsY2KTimestamp(writer, data.ProductionDate);
        VersionExtExtension.Write(writer, data.ProductionVersion);

        writer.WriteLenString(data.ArtNoProd, LenStringConverter.LenUInt16, Encoding.UTF8);
        writer.WriteLenString(data.ArtNoAss, LenStringConverter.LenUInt16, Encoding.UTF8);
        writer.WriteLenString(data.ChargeNo, LenStringConverter.LenUInt16, Encoding.UTF8);

        long dateEndPos = writer.BaseStream.Position;

        dataSize = (ushort)(dateEndPos - dataStartPos);
    }

    private static DeviceDataFactory ReadDeviceDataFactory_V2_0_0(this BinaryReader reader)
    {
        return new DeviceDataFactory(DeviceFlags:           reader.ReadUInt32(),
                                     SerialNumber:          reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                     TrackingNumber:        reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                     ProductionDate:        reader.ReadDateFromY2KTimestamp(),
                                     ProductionVersion:     reader.ReadVersionExt()?? throw new IOException("Missing Version Ext"),
                                     ArtNoProd:             reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                     ArtNoAss:              reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                     ChargeNo:              reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8));
    }

    private static DeviceDataFactory GetDeviceDataFactory_V2_0_0(this ReadOnlySpan<byte> data)
    {
        // The span is walked by hand: the 4-byte flags are sliced off here, and each GetLenString
        // hands back the rest of the span through ref data.
        var deviceFlags = BitConverter.ToUInt32(data); data = data[4..];
        var serialNumber = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        var trackingNumber = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        // The date is read without advancing data, and the version is read from 4 bytes further
        // on. data[20..] on the next string then skips the 4-byte date plus 16 bytes for the
        // version, so this offset must agree with the version's encoded size.
        var productionDate = Y2KTimeTools.DateOnlyFromY2KTimestamp(BitConverter.ToUInt32(data));
        var productionVersion = data[4..].GetVersionExt();
        var artNoProd = data[20..].GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        var artNoAss = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        var chargeNo = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        
        return new DeviceDataFactory(deviceFlags, serialNumber, trackingNumber, productionDate, productionVersion, artNoProd, artNoAss, chargeNo);
    }

    private static DeviceDataFactory ReadDeviceDataFactory_V1_1_0(this BinaryReader reader)
    {
        // Layout 1.1.0 carries no flags and no article or charge numbers. These become
        // uint.MaxValue and empty strings, so DeviceFlags_GetTempSensorDisable reports true for
        // such data.
        return new DeviceDataFactory(   DeviceFlags: uint.MaxValue,
                                        SerialNumber: reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                        TrackingNumber: reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                        ProductionDate: reader.ReadDateFromY2KTimestamp(),
                                        ProductionVersion: reader.ReadVersionExt() ?? throw new IOException("Missing Version Ext"),
                                        ArtNoProd: "", 
                                        ArtNoAss: "", 
                                        ChargeNo: "");
    }

    private static DeviceDataFactory GetDeviceDataFactory_V1_1_0(this ReadOnlySpan<byte> data)
    {
        // unchecked((uint)-1) equals uint.MaxValue, the same default the stream reader sets for
        // this layout.
        uint deviceFlags = unchecked((uint)-1);
        var serialNumber = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        var trackingNumber = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        var productionDate = Y2KTimeTools.DateOnlyFromY2KTimestamp(BitConverter.ToUInt32(data));
        var productionVersion = data[4..].GetVersionExt();

        return new DeviceDataFactory(deviceFlags,
                                     serialNumber,
                                     trackingNumber,
                                     productionDate,
                                     productionVersion,
                                     ArtNoProd: "",
                                     ArtNoAss: "",
                                     ChargeNo: "");
    }

    private static DeviceDataFactory ReadDeviceDataFactory_V1_0_1(this BinaryReader reader)
    {
        // Layout 1.0.1 also lacks the tracking number, so the date follows the serial number
        // directly.
        return new DeviceDataFactory(DeviceFlags: uint.MaxValue,
                                        SerialNumber: reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
                                        TrackingNumber: "",
                                        ProductionDate: reader.ReadDateFromY2KTimestamp(),
                                        ProductionVersion: reader.ReadVersionExt() ?? throw new IOException("Missing Version Ext"),
                                        ArtNoProd: "", 
                                        ArtNoAss: "", 
                                        ChargeNo: "");
    }

    private static DeviceDataFactory GetDeviceDataFactory_V1_0_1(this ReadOnlySpan<byte> data)
    {
        uint deviceFlags = unchecked((uint)-1);
        var serialNumber = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
        var trackingNumber = "";
        var productionDate = Y2KTimeTools.DateOnlyFromY2KTimestamp(BitConverter.ToUInt32(data));
        var productionVersion = data[4..].GetVersionExt();

        return new DeviceDataFactory(deviceFlags,
                                     serialNumber,
                                     trackingNumber,
                                     productionDate,
                                     productionVersion,
                                     ArtNoProd: "",
                                     ArtNoAss: "",
                                     ChargeNo: "");
    }

    /// <summary>
    /// The 10 bytes skipped are the header that the device returns ahead of the payload. The span
    /// parsers expect to start at the first payload field.
    /// </summary>
    private static DeviceDataFactory GetDeviceDataFactory_V2_0_0(this Memory<byte> data) =>
        ((ReadOnlySpan<byte>)data.Span)[10..].GetDeviceDataFactory_V2_0_0();

    private static DeviceDataFactory GetDeviceDataFactory_V1_1_0(this Memory<byte> data) =>
        ((ReadOnlySpan<byte>)data.Span)[10..].GetDeviceDataFactory_V1_1_0();
    
    private static DeviceDataFactory GetDeviceDataFactory_V1_0_1(this Memory<byte> data) =>
        ((ReadOnlySpan<byte>)data.Span)[10..].GetDeviceDataFactory_V1_0_1();

    #endregion Serialize / Deserialize (Dto)

    #region ApplicationProtocol

    /// <summary>
    /// Retrieve DeviceDataFactory from device
    /// </summary>
    /// <param name="proto">Current Application Protocol (Serial-Communication)</param>
    public static async Task<Result<DeviceDataFactory, SerialIfError>> DeviceDataFactoryGetAsync(this ApplicationProtocol proto)
    {
        // Only the header is fetched first, because the payload length comes from its Size field.
        // DeviceDataFactory_GetDataAsync then reads header and payload together.
        var read = await proto.DeviceDataReadAsync(ApplicationProtocol.DeviceDataPart.Factory, 10); // 10 Byte Header
        if (read.IsError)
            return read.Error;

        // Nothing stored (erased or empty block) is "no data" for the callers, not an error.
        if (read.Value.IsEmptyDeviceData())
            return SerialIfError.FileNotFound;

        DeviceDataHeader header = read.Value.GetDeviceDataHeader();

        // Each branch reads the block again at full length and maps the bytes through the parser
        // for that version. Unlike the stream reader, an unknown version yields InvalidArgument
        // here instead of throwing.
        if (header.IsValid(DeviceDataFactory.DefaultVHeader_2_0_0))
            return (await proto.DeviceDataFactory_GetDataAsync(header))
                .OnOk(memory => memory.GetDeviceDataFactory_V2_0_0());
        
        if (header.IsValid(DeviceDataFactory.DefaultVHeader_1_1_0))
            return (await proto.DeviceDataFactory_GetDataAsync(header))
                .OnOk(memory => memory.GetDeviceDataFactory_V1_1_0());

        if (header.IsValid(DeviceDataFactory.DefaultVHeader_1_0_1))
            return (await proto.DeviceDataFactory_GetDataAsync(header))
                .OnOk(memory => memory.GetDeviceDataFactory_V1_0_1());
        
        return SerialIfError.InvalidArgument;
    }
    
    /// <summary>
    /// Read DeviceDataFactory data from the opened device
    /// </summary>
    public static async Task<Result<Memory<byte>, SerialIfError>> DeviceDataFactory_GetDataAsync(this ApplicationProtocol proto, DeviceDataHeader header) 
    {
        // This asks for the 10 header bytes plus header.Size payload bytes, and the sum is cast to
        // ushort.
        return await proto.DeviceDataReadAsync(ApplicationProtocol.DeviceDataPart.Factory, (ushort)(10 + header.Size));
    }
    


    /// <summary>
    /// Write DeviceDataFactory to the Device
    /// </summary>
    /// <param name="proto">Current Application Protocol</param>
    /// <param name="data">DeviceDataFactory to write</param>
    public static Task<Result<SerialIfError>> DeviceDataFactoryWriteAsync(this ApplicationProtocol proto, DeviceDataFactory data)
    {
        using MemoryStream stream = new MemoryStream();
        using BinaryWriter writer = new BinaryWriter(stream);

        // This produces the same bytes as ToRaw, with the header and its patched size first, and
        // sends them as the Factory part.
        writer.Write(data);
        
        return proto.DeviceDataWriteAsync(ApplicationProtocol.DeviceDataPart.Factory, stream.ToArray());
    }

    #endregion ApplicationProtocol

    
    /// <summary>
    /// Get bool representation of device-flag disable-temp-sensor
    /// </summary>
    public static bool DeviceFlags_GetTempSensorDisable(uint flag) 
    {
        // The result is true only when bit 0 is set, and reserved bits are ignored. 0xFFFFFFFF,
        // the default for older layouts, gives true, while 0xFFFFFFFE gives false.
        return (flag & DeviceFlags_DisableTemp_Bitflag) == DeviceFlags_DisableTemp_Bitflag;
    }

    /// <summary>
    /// Create device-flag
    /// </summary>
    /// <param name="disableTempSensor">Disable Temperatur Sensor</param>
    public static uint DeviceFlags_Generate(bool disableTempSensor)
    {
        // Starting from 0, bit 0 follows the argument and every reserved bit is set. false gives
        // 0xFFFFFFFE, and true gives 0xFFFFFFFF, the same value older layouts receive.
        uint flag = 0;

        if (disableTempSensor)
            flag |= DeviceFlags_DisableTemp_Bitflag;

    
        flag |= DeviceFlags_Reserved_Bitflag;

        return flag;   
    }    
}  
