namespace DRAVANOR.MobileSens.SerialIf.V1_0_0;

/// <summary>
/// Signal IDs of the records (= sensor IDs).
/// </summary>
public enum SID : ushort
{
    AccLow = 0x0001,
    Trigger = 0x0002,
    AccHigh = 0x0011,
    Ramp = 0x8000,
}
