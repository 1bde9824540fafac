using System;

namespace DRAVANOR.MobileSens.SerialIf
{
    #region sub_structures
    /// <summary>
    /// Syntax of the header of the CFS
    /// </summary>
    /// <remarks>
    /// Sent with 'CFSSENDHEADER' command
    /// </remarks>
    public record CFSHeader(Header DataHeader, Header CfsHeader, ushort NumValues, ushort NumEntries, uint DataSize);

    /// <summary>
    /// Syntax of the nonvolatile memory information
    /// </summary>
    /// <remarks>
    /// Sent with 'CFSMEMORYINFO' command
    /// </remarks>
    public record CFSMemoryInfo(uint NumSectors, uint SectorSize, uint UsedSectors)
    {
        /// <summary>
        /// Derived on every read from the two counts, so it always matches them; e.g. 512 sectors
        /// with 100 used gives 412 free. The subtraction is unsigned, so if UsedSectors exceeds
        /// NumSectors it wraps to a huge value in an unchecked context.
        /// </summary>
        public uint FreeSectors => NumSectors - UsedSectors;
    }

    /// <summary>
    /// Syntax of the revision information
    /// </summary>
    /// <remarks>
    /// Sent with 'RECORDSENDINFO' command
    /// </remarks>
    public record PriInfo(DateTime PcTime, DateTime DeviceTime, string Reviser, string Comment);


    /// <summary>
    /// Syntax of device export version.
    /// </summary>
    /// <remarks>
    /// Sent with 'DEVICEVERSIONLIST' command
    /// </remarks>
    public record DeviceExportVersion(
        VersionExt ProtoVersion,
        VersionExt ServiceVersion,
        VersionExt ApplVersion,
        Header ConfigVersion,
        Header RecordVersion,
        Header LogVersion
    );
    
    #endregion
}
