/*
 * Maps each `RecordExportType` to its file extension and to a file-dialog filter string in the
 * "description|pattern" form.
 */
using System;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public static class RecordExportFileHelper
    {
        public const string RawExportExtension = ".msrd";
        public const string RawExportFileFilter = "MobileSensRawData (*.msrd)|*.msrd";
        public const string CSVExportExtension = ".csv";
        public const string CSVExportFileFilter = "CSVFile (*.csv)|*.csv";

        /// <summary>
        /// Returns ".msrd" for raw and ".csv" for csv; any other enum value throws
        /// `ArgumentException`.
        /// </summary>
        public static string GetExtension(this RecordExportType action)
        {
            return action switch
            {
                RecordExportType.raw => RawExportExtension,
                RecordExportType.csv => CSVExportExtension,
                _ => throw new ArgumentException("Unsupported Action Type", nameof(action)),
            };
        }

        /// <summary>
        /// Returns the dialog filter for the type, as used by the save-file request; unsupported
        /// values throw, the same as `GetExtension`.
        /// </summary>
        public static string GetFiler(this RecordExportType action)
        {
            return action switch
            {
                RecordExportType.raw => RawExportFileFilter,
                RecordExportType.csv => CSVExportFileFilter,
                _ => throw new ArgumentException("Unsupported Action Type", nameof(action)),
            };
        }
    }
}
