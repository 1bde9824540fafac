using DRAVANOR.Device.Sectors.Group;

namespace DRAVANOR.Device.Sectors
{
    /// <summary>
    /// Turns statistic logs into value tables: one table per log record, its columns the log's
    /// headers (with the unit of integer columns) and one row per entry.
    /// </summary>
    public static class StatisticConverter
    {
        /// <summary>
        /// A table for every record of every log, in log order; a log of several records gets
        /// "name[index]" tables.
        /// </summary>
        public static ValueTableSector[] ToSectors(StatisticLog[] logs)
            => logs.SelectMany(log => Enumerable.Range(0, log.Records.Length)
                    .Select(r => ToSector(log, (uint)r, log.Records.Length > 1 ? $"{log.Name.Value}[{r}]" : log.Name.Value)))
                .ToArray();

        /// <summary>
        /// The table of record <paramref name="record"/> of each log.
        /// </summary>
        public static ValueTableSector[] ToSectors(StatisticLog[] logs, uint record)
            => logs.Select(log => ToSector(log, record, log.Name.Value)).ToArray();

        private static ValueTableSector ToSector(StatisticLog log, uint record, string name)
        {
            string[] columns = log.Headers.Select(ColumnTitle).ToArray();
            string[][] rows = log.Records[record].Entries
                .Select(entry => entry.GetStrings(log.Headers).Select(t => t.Text ?? "").ToArray())
                .ToArray();
            return new ValueTableSector(name, columns, rows);
        }

        private static string ColumnTitle(LogHeader header)
            => header is LogHeaderInt { Unit.Length: > 0 } intHeader ? $"{header.Title.Value}[{intHeader.Unit}]" : header.Title.Value;
    }
}
