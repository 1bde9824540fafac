using System.IO;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Provides helper methods for generating reports from event models.
    /// </summary>
    public static class EventViewModelHelpers
    {
        /// <summary>
        /// Exports the event model's plot model to a report to the specified location.
        /// </summary>
        /// <param name="model">Event model that contains the report data.</param>
        /// <param name="wr">Specified report location.</param>
        public static void ToReport(this EventModel model, StreamWriter wr)
        {
            // The title follows the tag with no separator, so a title beginning with text that
            // looks like a tag is indistinguishable in the report.
            wr.WriteLine(@"[EventModel]" + model.Title);

            model.PlotModel.ToReport(wr);
        }

        /// <summary>
        /// Exports the datapoint of the related event to a report to the specified location.
        /// </summary>
        /// <param name="edp">Evnet datapoint that contains the report data.</param>
        /// <param name="wr">Specified report location.</param>
        public static void ToReport(this EventDataPoint edp, StreamWriter wr)
        {
            // The plot point line is written first, then the time and value on the next line.
            edp.GetDataPoint().ToReport(wr);

            // DateTime is formatted with the current culture, so the report text varies by machine
            // settings.
            wr.Write($"{edp.DateTime}:{edp.Value}");

            if (edp.Message is not null)
            {
                // Only Environment.NewLine is split, so a lone line feed on Windows stays in the
                // message; for example "a\r\nb" becomes "a;b".
                string escaped = string.Join(';', edp.Message.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None));
                wr.WriteLine(@"(" + escaped + @")");
            }
            else
            {
                wr.WriteLine();
            }
        }

        /// <summary>
        /// Exports the data points of the related event to a report to the specified location.
        /// </summary>
        /// <param name="eds">Evnet datasource that contains the report data.</param>
        /// <param name="wr">Specified report location.</param>
        public static void ToReport(this EventDataSource eds, StreamWriter wr)
        {
            // Points are written in source order, one record per point.
            foreach (var edp in eds.Points)
            {
                edp.ToReport(wr);
            }
        }
    }
}
