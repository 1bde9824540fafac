namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

/// <summary>
/// Descriptor of a sensor in a record or stream configuration: u16 ID, u8 DataSize, u8 ConfigSize,
/// ConfigSize bytes config.
/// </summary>
public record SensorDescr(ushort ID, byte DataSize, byte ConfigSize, byte[] config);
