/*
 * Data records for a device export. Each pairs a DeviceExportVersion tag with raw byte blocks, and
 * the full export also carries parsed V1_0_0 factory and user data.
 */
using System.Reflection.Emit;


namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// This is a positional record, so equality compares each member, but the byte arrays compare
    /// by reference. Two exports with identical bytes in separate arrays are therefore unequal.
    /// </summary>
    public record DeviceExportData(DeviceExportVersion Version, 
                                   byte[] RecordData, 
                                   byte[] StatData, 
                                   byte[] CountersData, 
                                   byte[] LTLData, 
                                   byte[] ConfigData, 
                                   byte[] FirmwareInfoData,
                                   V1_0_0.DeviceDataFactory FactoryData,
                                   V1_0_0.DeviceDataUser UserData,
                                   
                                   byte[] CountMemInfoRaw, 
                                   byte[] AlarmStateMemInfoRaw, 
                                   byte[] StatMemInfoRaw, 
                                   byte[] LTLMemInfoRaw
                            );
    /// <summary>
    /// Holds only the version tag and the raw configuration bytes, without the other export blocks.
    /// </summary>
    public record DeviceConfigData(DeviceExportVersion Version, byte[] ConfigData);
}
