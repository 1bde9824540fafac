/*
 * Wraps StatisticLog models in view models for display. The factory extensions turn each log's
 * records into LogRecordViewModels that share that log's headers, then pair them with the log in a
 * LogViewModel.
 */
using DRAVANOR.Device;
using System.Linq;

namespace DRAVANOR.GUI
{
    public class LogViewModel : ViewModelBase
    {
        public LogViewModel(StatisticLog model, LogRecordViewModel[] records)
        {
            this.Model = model;
            this.Records = records;
        }
        public StatisticLog Model { get; }
        public LogRecordViewModel[] Records { get; }
        public uint NumRecords => this.Model.RecordCount;
        public string Name => Model.Name.Value;
        /// <summary>
        /// Falls back to an empty string when the log's name value is null, so the title is never
        /// null.
        /// </summary>
        public string Title => this.Name ?? "";
    }

    public static class LogViewModelFactory
    {
        public static LogRecordViewModel CreateViewModel(this LogRecord record, LogHeader[] headers) => new LogRecordViewModel(record, headers);
        public static LogRecordViewModel[] CreateViewModels(this LogRecord[] records, LogHeader[] headers) => records.ExecEach((rec) => rec.CreateViewModel(headers)).ToArray();
        public static LogViewModel CreateViewModel(this StatisticLog log)
        {
            // Every record view model gets the same header array from its parent log.
            return new LogViewModel(log, log.Records.CreateViewModels(log.Headers));
        }
        public static LogViewModel[] CreateViewModels(this StatisticLog[] logs) => logs.ExecEach((log) => log.CreateViewModel()).ToArray();
    }
}
