namespace DRAVANOR.MobileSens.SerialIf.Application
{
    /// <summary>
    /// The hardware parts a device reports (bit position in the hardware flags = value).
    /// </summary>
    public enum DeviceHWItem
    {
        /// <summary>Temperature sensor.</summary>
        AS6221 = 0,
        /// <summary>Low-g accelerometer.</summary>
        BMA400 = 1,
        /// <summary>High-g accelerometer.</summary>
        ADXL372 = 2,
    }
}
