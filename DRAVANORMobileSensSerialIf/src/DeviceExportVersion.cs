namespace DRAVANOR.MobileSens.SerialIf 
{  
    /// <summary>
    /// Indexes a MobileSens implementation
    /// </summary>
    public enum DeviceExportVersion : byte
    {
        /// <summary>
        /// The only defined member; default(DeviceExportVersion) is 0, which names no version.
        /// </summary>
        v1_0_0 = 0x01
    }
}
