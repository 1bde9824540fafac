/*
 * Turns a parsed statistic log into plot handlers and places their data on an OxyPlot model.
 * Create checks that header 0 is a timestamp and then builds one handler per record. Each handler
 * gets a time provider built from column 0 and one data provider per later integer column. Attach
 * reuses or adds the shared "Time" and "Value" axes and adds one line series per provider. A
 * handler remembers the model it is attached to, and attaching again first detaches it from the
 * old one.
 */
using System;
using DRAVANOR;
using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.Plot.GUI.gui;
using DRAVANOR.Plot.GUI.oxy;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI;


namespace MobileSensIf.gui
{
    public class LogPlotHandler : ILineSeriesPlotHandler
    {
        public readonly LogIntDataProvider[] DataProviders;
        public readonly LogTimeProvider Time;

        /// <summary>
        /// Set by Attach and cleared by Detach; non-null means attached, and Series and Axes read
        /// through it.
        /// </summary>
        private PlotModel? PlotModel = null;

        public LogPlotHandler(LogTimeProvider time, LogIntDataProvider[] dataProviders)
        {
            Time = time;
            DataProviders = dataProviders;
        }

        [MemberNotNullWhen(true, nameof(PlotModel))]
        public bool IsAttached => PlotModel != null;

        public IEnumerable<LineSeries> Series
        {
            get
            {
                // A detached handler reports empty sequences. When attached, the cast expects
                // every series on the model to be a LineSeries, and any other kind throws during
                // enumeration.
                if (!IsAttached) return Enumerable.Empty<LineSeries>();
                return PlotModel.Series.Cast<LineSeries>();
            }
        }

        public IEnumerable<LinearAxis> Axes
        {
            get
            {
                // The time axis passes this cast because OxyPlot's DateTimeAxis derives from
                // LinearAxis.
                if (!IsAttached) return Enumerable.Empty<LinearAxis>();
                return PlotModel.Axes.Cast<LinearAxis>();
            }
        }

        /// <summary>
        /// Folds every provider's range into one. With no providers it returns (+Infinity,
        /// -Infinity), and a NaN bound never replaces the running value because comparisons with
        /// NaN are false.
        /// </summary>
        public (double, double) GetMinMaxY()
        {
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;

            foreach (LogIntDataProvider provider in DataProviders)
            {
                (double provMin, double provMax) = provider.ItemSource.GetMinMaxY();
                if (provMin < min) min = provMin;
                if (provMax > max) max = provMax;
            }

            return (min, max);
        }

        public void Attach(PlotModel plotModel)
        {
            // Re-attaching first removes this handler's series from the previous model, so they
            // never appear twice.
            if (IsAttached)
            {
                Detach();
            }

            this.PlotModel = plotModel;

            // Axes are found by key, so several handlers on one model share a single time axis and
            // a single value axis, and only the first handler to attach creates them.
            DateTimeAxis? timeAxis = plotModel.GetAxisOrDefault("Time", null) as DateTimeAxis;
            if (timeAxis == null)
            {
                timeAxis = new DateTimeAxis()
                {
                    Title = "Time",
                    Key = "Time",
                    Position = AxisPosition.Bottom
                };
                
                plotModel.Axes.Add(timeAxis);
            }

            LinearAxis? valueAxis = plotModel.GetAxisOrDefault("Value", null) as LinearAxis;
            if (valueAxis == null)
            {
                valueAxis = new LinearAxis()
                {
                    Title = "Value",
                    Key = "Value",
                    Position = AxisPosition.Left,
                };
            
                plotModel.Axes.Add(valueAxis);
            }
            
            foreach (LogIntDataProvider provider in DataProviders)
            {
                // The series title adds the time of the provider's first point, which tells apart
                // series from different records. With tracker interpolation off, the tracker shows
                // real samples only.
                LineSeries series = new LineSeries()
                {
                    Title = $"{provider.Title}[{DateTimeAxis.ToDateTime(provider.ItemSource[0].GetTime(), TimeSpan.FromMilliseconds(1))}]",
                    XAxisKey = timeAxis.Key,
                    YAxisKey = valueAxis.Key,
                    ItemsSource = provider.ItemSource,
                    CanTrackerInterpolatePoints = false,
                };
                
                PlotModel.Series.Add(series);
            }
            
        }

        public void Detach()
        {
            if (!IsAttached) return;
            // Only this handler's series are removed; the shared axes are cleared once no series remain.
            foreach (var s in PlotModel.Series.Where(s => s is LineSeries ls &&
                         DataProviders.Any(p => ReferenceEquals(p.ItemSource, ls.ItemsSource))).ToList())
            {
                // The matches are copied with ToList first, because removing from Series while
                // enumerating it would break the enumeration. A series counts as this handler's
                // when its ItemsSource is, by reference, one of this handler's provider arrays.
                PlotModel.Series.Remove(s);
            }
            if (PlotModel.Series.Count == 0) PlotModel.Axes.Clear();
            PlotModel = null;
        }

        public static Result<LogPlotHandler[], string> Create(StatisticLog log)
        {
            // An error returns a string, which converts to a failed Result. Two headers are the
            // least that gives a timestamp column plus one value column; for example, headers
            // [timestamp, int, int] with 3 records yield 3 handlers of 2 series each.
            if (log.Headers.Length < 2) return "At Least 2 entries are required";

            if (log.Headers[0] is not LogHeaderTimestamp tsHeader) return "Invalid Time stamp header [0]";

            return CreateHandlers(log.Records, log.Headers, tsHeader);
        }

        /// <summary>
        /// Records map to handlers one to one and in order, all read with the same header layout.
        /// An empty record array gives an empty handler array.
        /// </summary>
        private static LogPlotHandler[] CreateHandlers(LogRecord[] records, LogHeader[] headers,
            LogHeaderTimestamp tsHeader)
        {
            List<LogPlotHandler> handlers = new List<LogPlotHandler>();
            foreach (LogRecord record in records)
            {
                handlers.Add(CreateHandler(record, headers, tsHeader));
            }

            return handlers.ToArray();
        }

        private static LogPlotHandler CreateHandler(LogRecord record, LogHeader[] headers,
            LogHeaderTimestamp tsHeader)
        {
            (LogTimeProvider timeProvider, LogIntDataProvider[] intProvider) = CreateProviders(record, headers, tsHeader);
            
            LogPlotHandler handler = new LogPlotHandler(timeProvider, intProvider);
            return handler;
        }

        private static (LogTimeProvider, LogIntDataProvider[]) CreateProviders(LogRecord record, LogHeader[] headers,
            LogHeaderTimestamp tsHeader)
        {
            LogEntry[] entries = record.Entries;

            // Column 0 of this record's entries becomes its own time values, so each record has a
            // separate time provider.
            LogTimeProvider timeProvider = new LogTimeProvider(tsHeader, LogTimeProvider.GetTimestampEntries(tsHeader, entries));

            List<LogIntDataProvider> intHandlers = new List<LogIntDataProvider>();

            // Starting at 1 skips the timestamp column. Headers that are not LogHeaderInt are
            // skipped while i still advances, so headers [ts, int, other, int] give providers that
            // read columns 1 and 3.
            for (int i = 1; i < headers.Length; i++)
            {
                if (headers[i] is LogHeaderInt header)
                {
                    intHandlers.Add(new LogIntDataProvider(header, timeProvider,
                        LogIntDataProvider.GetIntEntries(header, entries, i)));
                }
            }

            return (timeProvider, intHandlers.ToArray());
        }
    }
}
