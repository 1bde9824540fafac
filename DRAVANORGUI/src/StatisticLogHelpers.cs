using System.Data;
using System.Linq;
using System.Windows.Media.Animation;

namespace DRAVANOR.GUI
{
    using DRAVANOR.Device;

    /// <summary>
    /// Helper class for converting a <see cref="LogRecord"/> to a data table.
    /// </summary>
    internal static class StatisticLogHelpers
    {
        /// <summary>
        /// Converts a record to a data table.
        /// </summary>
        /// <param name="record">The log record.</param>
        /// <param name="headers">The header of the log.</param>
        /// <returns>The converted data table.</returns>
        public static System.Data.DataTable ToDataTable(this LogRecord record, LogHeader[] headers)
        {
            DataTable result = new DataTable();

            foreach (LogHeader header in headers)
            {
                result.Columns.Add(header.Name.Value, typeof(string));
            }

            foreach (LogEntry logEntry in record.Entries)
            {
               // Keeps only the first item of each tuple; the row's values fill columns by
               // position, so GetStrings must return them in header order.
               result.Rows.Add(logEntry.GetStrings(headers).Select(tuple => tuple.Item1).ToArray());
            }
            return result;
        }
    }
}
