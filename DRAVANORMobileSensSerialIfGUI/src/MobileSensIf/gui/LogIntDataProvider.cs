/*
 * Holds one integer log column as a time-indexed data array for plotting. Each converted value is
 * paired with the shared time provider, and the title is built from the header's title and unit.
 */
using System.Linq;
using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace MobileSensIf.gui
{
    public class LogIntDataProvider
    {
        public TimeDataArray ItemSource { get; }

        private readonly LogHeaderInt Header;

        public LogIntDataProvider(LogHeaderInt header, LogTimeProvider timeProvider, double[] values)
        {
            Header = header;
            ItemSource = LogTimeProviderHelper.GetEntries(timeProvider, values);
        }

        public string Title
        {
            get { return $"{Header.Title}[{Header.Unit}]"; }
        }

        /// <summary>
        /// idx is the column position in each entry and must be the position of this header in the
        /// log's header list.
        /// </summary>
        internal static double[] GetIntEntries(LogHeaderInt header, LogEntry[] entries, int idx) =>
            entries.Select(ent => ent.Values[idx].ToDouble(header)).ToArray();
    }
}
