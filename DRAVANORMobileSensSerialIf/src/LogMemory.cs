namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The log memories whose memory info the device reports (value = Param of the info request).
    /// </summary>
    public enum LogMemory : ushort
    {
        Counter = 0x00,
        Statistic = 0x01,
        AlarmState = 0x02,
        LongTermLog = 0x03,
    }
}
