/*
 * Serializes and parses the 10-byte device data block header: an 8-byte Header followed by a
 * 16-bit Size. Writing happens in two phases. Write emits the header and reports where Size sits,
 * then WriteDataSize fills in that slot once the payload length is known. Reading works either
 * from a BinaryReader stream or from a raw memory buffer.
 */
using System;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

public static class DeviceDataHeaderHelpers
{
  public static void Write(this BinaryWriter writer, DeviceDataHeader header, out long sizePosition)
  {
    writer.Write(header.Header);
    sizePosition = writer.BaseStream.Position;
    writer.Write(header.Size);
  }

  public static void WriteDataSize(this BinaryWriter writer, long sizePosition, ushort size)
  {
    var pos = writer.BaseStream.Position;
    // The method seeks back to patch Size and then restores the position, so later writes keep
    // appending after the payload.
    writer.BaseStream.Position = sizePosition;
    writer.Write(size);
    writer.BaseStream.Position = pos;
  }

  public static bool IsValid(this DeviceDataHeader header, Header other) => header.Header.Equals(other);

  public static DeviceDataHeader? ReadDeviceDataHeader(this BinaryReader reader)
  {
    var header = reader.ReadHeader();
    if (header is null)
      return null;

    return new DeviceDataHeader(header, reader.ReadUInt16());
  }

  private static DeviceDataHeader GetDeviceDataHeader(this ReadOnlySpan<byte> data)
  {
    var header = data[..8].GetHeader();
    return new DeviceDataHeader(header, BitConverter.ToUInt16(data[8..]));
  }

  /// <summary>
  /// True when the 10 header bytes hold no block: erased flash (all 0xFF) or a header with Size 0.
  /// </summary>
  public static bool IsEmptyDeviceData(this Memory<byte> data) =>
    !((ReadOnlySpan<byte>)data.Span)[..10].ContainsAnyExcept((byte)0xFF) || data.GetDeviceDataHeader().Size == 0;

  public static DeviceDataHeader GetDeviceDataHeader(this Memory<byte> data) => ((ReadOnlySpan<byte>)data.Span)[..10].GetDeviceDataHeader();
}
