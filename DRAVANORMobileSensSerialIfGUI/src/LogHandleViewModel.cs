/*
 * Holds the current log list and offers CSV export and history commands for it. The LogListVM
 * setter moves the PropertyChanged subscription from the old list to the new one and then calls
 * Update. Every later change on the list calls Update again, so subclasses override Update to
 * refresh derived state. Both commands are enabled only while the selected log has records.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class LogHandleViewModel : ViewModelBase
    {
        public RelayCommand CmdExportCSV { get; }
        public RelayCommand CmdShowHistory { get; }
        public LogHandleViewModel()
        {
            CmdExportCSV = new(ExportCSV, () => LogListVM?.HasRecords == true);
            CmdShowHistory = new(ShowHistory, () => LogListVM?.HasRecords == true, this);
        }

        public LogHandleViewModel(LogListViewModel logList) : this()
        {
            LogListVM = logList;
        }
        [MemberNotNullWhen(true, nameof(LogListVM))]
        public bool HasLogs => LogListVM != null;
        public LogListViewModel LogListVM
        {
            get => logListVM;
            set
            {
                // Unsubscribing first keeps a replaced list from calling Update, and assigning the
                // same list again does not add a second handler.
                if (logListVM != null)
                {
                    logListVM.PropertyChanged -= LogListVM_PropertyChanged;
                }
                SetProperty(ref logListVM, value);
                if (logListVM != null)
                {
                    logListVM.PropertyChanged += LogListVM_PropertyChanged;
                }
                Update();
            }
        }
        /// <summary>
        /// Assigning this field directly skips the subscription handling in the LogListVM setter.
        /// </summary>
        public LogListViewModel logListVM;

        private void LogListVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        protected virtual void Update()
        { }

        private void ExportCSV()
        {
            if (LogListVM?.HasRecords == true)
            {
                var exportPath = FileRequests.OpenFolder();
                if (exportPath != null)
                {
                    var path = Path.Combine(exportPath, $"{DateTime.Now:yyyy_M_d__HH_mm}");
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // Every log in the list is written, not only the selected one, all into one
                    // subfolder named by the current minute.
                    foreach (var log in LogListVM.Logs)
                    {
                        IStatisticWriter.WriteStatFile(path, log.Model);
                    }
                }
            }
        }

        private void ShowHistory()
        {
            if (LogListVM?.SelectedLog == null) return;
            var data = V1_0_0.StatisticEventsHelper.ToEventData(LogListVM.SelectedLog.Model);
            DRAVANOR.Plot.GUI.EventDialog.ShowDialog(data);
        }
    }
}
