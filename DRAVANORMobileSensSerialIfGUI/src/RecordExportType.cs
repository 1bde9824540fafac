/*
 * Export file formats for sensor records, with raw fixed at 0 and csv at 1.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// SensorRecord-File type
    /// </summary>
    public enum RecordExportType
    {
        raw = 0,
        csv = 1
    }
}
