/*
 * Offers export of the loaded records either as a raw binary file or as CSV files written into a
 * chosen folder. Each popup item wraps the shared `CmdSaveRecords` command together with its
 * export type; running an item passes that type to `OnSaveRecords`. The selectable list holds only
 * the CSV item, while a raw item starts as the selected option.
 */
using DRAVANOR.GUI;
using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class RecordsExportViewModel : DRAVANOR.GUI.ViewModelBase
    {
        public class SaveRecordPopupItemViewModel
        {
            public RelayCommand PerformActionCommand { get; }

            private RelayCommand<RecordExportType> Command { get; }

            public string Text { get; private set; }

            public RecordExportType Action { get; private set; }

            /// <summary>
            /// The label comes from the export type, not from `title`.
            /// </summary>
            public SaveRecordPopupItemViewModel(IString title, RecordExportType action, ActionDialogVMRelayCommand<RecordExportType> command)
            {
                Action = action;
                Text = (action) switch
                {
                    RecordExportType.raw => "Raw",
                    RecordExportType.csv => "CSV",
                    _ => "Invalid",
                };
                Command = command;
                // Enablement follows the shared command's `CanExecute` for this item's type, so
                // all items share one action-dialog command.
                PerformActionCommand = new RelayCommand(OnAction, () => Command.CanExecute(Action));
            }

            private void OnAction()
            {
                Command.Execute(Action);
            }
        }

        public RecordsHandlerViewModel RecPlotVM { get; }

        private readonly SaveRecordPopupItemViewModel[] recordSaveOptions;

        private SaveRecordPopupItemViewModel selectedSaveOption;

        private ActionDialogVMRelayCommand<RecordExportType> CmdSaveRecords { get; }

        public RecordsExportViewModel(RecordsHandlerViewModel recPlotVM)
        {
            RecPlotVM = recPlotVM;

            CmdSaveRecords = new ActionDialogVMRelayCommand<RecordExportType>("Save Records".ToFixedString(), OnSaveRecords);
            // The option list contains only the CSV entry; the raw entry exists only as the
            // initial selection.
            recordSaveOptions = new SaveRecordPopupItemViewModel[] { new SaveRecordPopupItemViewModel("Export CSV".ToFixedString(), RecordExportType.csv, CmdSaveRecords)};
            selectedSaveOption = new SaveRecordPopupItemViewModel("Export Raw".ToFixedString(), RecordExportType.raw, CmdSaveRecords);
        }

        public IEnumerable<SaveRecordPopupItemViewModel> RecordSaveOptions => recordSaveOptions;

        public SaveRecordPopupItemViewModel SelectedSaveOption
        {
            get => selectedSaveOption;
            set => _ = SetProperty(ref selectedSaveOption, value);
        }

        /// <summary>
        /// Does nothing when the handler has no data. A null file or folder request result, from a
        /// cancelled dialog, also skips the export.
        /// </summary>
        private void OnSaveRecords(IActionGroup grp, RecordExportType action)
        {
            if (RecPlotVM.HasData)
            {
                switch (action)
                {
                    case RecordExportType.raw:
                        //save signals as binary archive
                        string outputRaw = FileRequests.NewFile(null, action.GetFiler());
                        if (outputRaw is not null)
                        {
                            using FileStream stream = File.Create(outputRaw);
                            stream.Write(RecPlotVM.RawData);
                        }
                        break;
                    case RecordExportType.csv:
                        //request the destination folder to save all signals
                        string outputCSV = FileRequests.OpenFolder(null);
                        if (outputCSV is not null)
                        {
                            // CSV export writes into the chosen folder rather than a single file.
                            RecPlotVM.ExportCSV(outputCSV);
                        }
                        break;
                    default:
                        // Any export type without a case here throws.
                        throw new NotImplementedException();
                }
            }
        }
    }
}
