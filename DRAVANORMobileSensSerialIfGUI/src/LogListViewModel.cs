/*
 * Holds an array of logs with a selected log and a selected record. The constructor selects the
 * first log, or null for an empty array.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class LogListViewModel : ViewModelBase
    {
        public LogListViewModel(LogViewModel[] logs)
        {
            Logs = logs;
            SelectedLog = logs.Length > 0 ? logs[0] : null;
        }
        public LogViewModel[] Logs { get; }

        public LogViewModel SelectedLog
        {
            get => selectedLog;
            set
            {
                // Selecting a log also selects its first record, if it has one.
                SetExecuteProperty(ref selectedLog, value);
                if (value == null || value.Records.Length == 0)
                {
                    SelectedRecord = null;
                }
                else
                {
                    SelectedRecord = value.Records[0];
                }
                // HasMultipleRecords is computed from SelectedLog rather than stored, so its
                // change has to be raised by hand here.
                OnPropertiesChanged(nameof(HasMultipleRecords));
            }
        }
        private LogViewModel selectedLog;

        /// <summary>
        /// A null selection counts as zero records, so both flags are then false.
        /// </summary>
        public bool HasRecords => (SelectedLog?.NumRecords ?? 0) != 0;
        public bool HasMultipleRecords => (SelectedLog?.NumRecords ?? 0) > 1;
        public LogRecordViewModel SelectedRecord
        {
            get => selectedRecord;
            set => SetExecuteProperty(ref selectedRecord, value);
        }
        private LogRecordViewModel selectedRecord;
    }
}
