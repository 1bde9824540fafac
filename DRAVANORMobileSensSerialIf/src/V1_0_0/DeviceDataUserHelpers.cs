/*
 * Encodes, decodes and transfers the user device data record over the application protocol. The
 * record is the 10-byte block header, then three UTF-8 strings each prefixed by a 16-bit length,
 * then an install date as a Y2K timestamp, then one more length-prefixed string. Writing builds
 * the whole block in memory and patches the header Size afterwards. Reading from the device first
 * fetches only the header and validates it, then fetches header plus Size bytes and parses the
 * payload.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

public static class DeviceDataUserHelpers
{
  public static byte[] ToRaw(this DeviceDataUser data)
  {
    using MemoryStream ms = new();
    using BinaryWriter writer = new(ms);
    writer.Write(data);
    return ms.ToArray();
  }

  public static DeviceDataUser ToDeviceDataUser(this byte[] data)
  {
    using MemoryStream ms = new(data);
    using BinaryReader reader = new(ms);
    var value = reader.ReadDeviceDataUser();
    if (value is null)
      throw new Exception("Invalid DeviceData User data");
    return value;
  }

  public static void Write(this BinaryWriter writer, DeviceDataUser data)
  {
    DeviceDataHeader header = new(DeviceDataUser.DefaultVHeader, 0);
    writer.Write(header, out var sizePosition);
    // Size counts only the payload bytes, not the 10 header bytes.
    writer.Write(data, out var dataSize);
    writer.WriteDataSize(sizePosition, dataSize);
  }

  /// <summary>
  /// This leaves a header with Size 0 and no payload, which ReadDeviceDataUser and
  /// IsEmptyDeviceData both treat as no record.
  /// </summary>
  public static void WriteEmptyDeviceUserData(this BinaryWriter writer)
  {
    DeviceDataHeader header = new(DeviceDataUser.DefaultVHeader, 0);
    writer.Write(header, out var sizePosition);
  }

  public static void Write(this BinaryWriter writer, DeviceDataUser data, out ushort dataSize)
  {
    var position0 = writer.BaseStream.Position;
    writer.WriteLenString(data.Customer, LenStringConverter.LenUInt16, Encoding.UTF8);
    writer.WriteLenString(data.DeviceDescription, LenStringConverter.LenUInt16, Encoding.UTF8);
    writer.WriteLenString(data.DeviceNumber, LenStringConverter.LenUInt16, Encoding.UTF8);
    writer.WriteAsY2KTimestamp(data.InstallDate);
    writer.WriteLenString(data.CustomText, LenStringConverter.LenUInt16, Encoding.UTF8);
    var position1 = writer.BaseStream.Position;
    dataSize = (ushort)(position1 - position0);
  }

  public static DeviceDataUser? ReadDeviceDataUser(this BinaryReader reader)
  {
    var header = reader.ReadDeviceDataHeader();
    if (header is null)
      return null;

    if (!header.IsValid(DeviceDataUser.DefaultVHeader))
      return null;

    if (header.Size == 0)
      return null;

    return new DeviceDataUser(
      reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
      reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
      reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8),
      reader.ReadDateFromY2KTimestamp(),
      reader.ReadLenString(LenStringConverter.LenUInt16, Encoding.UTF8));
  }

  private static DeviceDataUser GetDeviceDataUser(this ReadOnlySpan<byte> data)
  {
    // data is also passed by ref as the remainder, so each call moves it past the string just
    // read; after three calls it starts at the install timestamp.
    string customer = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
    string deviceDescription = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
    string deviceNumber = data.GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref data);
    var installDate = Y2KTimeTools.DateOnlyFromY2KTimestamp(BitConverter.ToUInt32(data));
    // The timestamp is read without advancing data, so the last string starts 4 bytes later, and
    // its remainder goes to this throwaway span.
    ReadOnlySpan<byte> rest = default;
    string customText = data[4..].GetLenString(LenStringConverter.LenUInt16, Encoding.UTF8, ref rest);
    return new DeviceDataUser(customer, deviceDescription, deviceNumber, installDate, customText);
  }

  /// <summary>
  /// Skips the 10 header bytes, so the buffer must hold the header plus the full payload.
  /// </summary>
  private static DeviceDataUser GetDeviceDataUser(this Memory<byte> data) => ((ReadOnlySpan<byte>)data.Span)[10..].GetDeviceDataUser();

  public static async Task<Result<DeviceDataUser, SerialIfError>> DeviceDataUserGetAsync(this ApplicationProtocol proto)
  {
    // The first read takes only the 10 header bytes to learn the payload size.
    var res = await proto.DeviceDataReadAsync(ApplicationProtocol.DeviceDataPart.User, 10);
    if (res.IsError)
      return res.Error;

    // Nothing stored (erased or empty block) is "no data" for the callers, not an error.
    if (res.Value.IsEmptyDeviceData())
      return SerialIfError.FileNotFound;

    var header = res.Value.GetDeviceDataHeader();
    // A header that does not match DefaultVHeader is reported as WrongSByteOrder.
    if (!header.IsValid(DeviceDataUser.DefaultVHeader))
      return SerialIfError.WrongSByteOrder;

    // Example: Size 42 gives a second read of 52 bytes, from which GetDeviceDataUser skips the
    // first 10.
    res = await proto.DeviceDataReadAsync(ApplicationProtocol.DeviceDataPart.User, (ushort)(10 + header.Size));

    if (res.IsError)
      return res.Error;
    return res.Value.GetDeviceDataUser();
  }

  public static Task<Result<SerialIfError>> DeviceDataUserWriteAsync(this ApplicationProtocol proto, DeviceDataUser data)
  {
    using MemoryStream ms = new();
    using BinaryWriter writer = new(ms);
    writer.Write(data);
    return proto.DeviceDataWriteAsync(ApplicationProtocol.DeviceDataPart.User, ms.ToArray());
  }

  public static Task<Result<SerialIfError>> DeviceDataEraseAsync(this ApplicationProtocol proto)
  {
    // The flash erase call takes no part argument, unlike the read and write calls.
    return proto.MemoryDataFlashEraseAsync();
  }
}
