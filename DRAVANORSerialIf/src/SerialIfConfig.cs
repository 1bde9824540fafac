namespace DRAVANOR.SerialIf;

/// <summary>
/// Port setup of a serial link and the largest payload one message may carry.
/// </summary>
public record SerialIfConfig(uint Baudrate, DataBits DataBits, Parity Parity, StopBits StopBits, FlowControl FlowControl, uint MaxPayloadSize);
