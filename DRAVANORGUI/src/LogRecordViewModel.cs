using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Controls;
using System.Windows.Data;

namespace DRAVANOR.GUI
{
    using DRAVANOR.Device;

    /// <summary>
    /// The view model for a single log record.
    /// </summary>
    public class LogRecordViewModel : ViewModelBase
    {
        /// <summary>
        /// The data table representing a <see cref="LogRecord"/>.
        /// </summary>
        private readonly DataTable dataTable;

        /// <summary>
        /// The underlying log record representation.
        /// </summary>
        public LogRecord Model { get; }

        /// <summary>
        /// The header of the log.
        /// </summary>
        public LogHeader[] Headers { get; }

        /// <summary>
        /// The columns of the log.
        /// </summary>
        public ObservableCollection<DataGridColumn> columns = new ObservableCollection<DataGridColumn>();

        /// <summary>
        /// Creates a new <see cref="LogRecordViewModel"/>.
        /// </summary>
        /// <param name="model">The log record.</param>
        /// <param name="headers">The header of the log.</param>
        public LogRecordViewModel(LogRecord model, LogHeader[] headers)
        {
            Model = model;
            Headers = headers;
            // The table columns are keyed by header name, and each grid column binds to that same
            // name below, so both must come from the same header array.
            dataTable = model.ToDataTable(Headers);
            foreach (LogHeader header in headers)
            {
                // The binding path is the header's name, the DataTable column name; the visible
                // header shows the title instead.
                Binding binding = new Binding(header.Name.Value);
               
                DataGridTextColumn textColumn = new DataGridTextColumn { Header = header.Title.Value, Binding = binding };
                // Goes through the Columns property, which returns the field filled in here,
                // before any view is bound.
                Columns.Add(textColumn);
            }

            Model = model;
        }

        /// <summary>
        /// The title of the record. Same as <see cref="Name"/>.
        /// </summary>
        public string Title { get => Name; }

        /// <summary>
        /// The name of the record.
        /// </summary>
        public string Name => Model.Entries[0].Values[0].GetString(Headers[0])!;

        /// <summary>
        /// The number of entries in the record.
        /// </summary>
        public uint NumEntries => Model.EntryCount;

        /// <summary>
        /// The columns of the table.
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns
        {
            get => columns;
            set => SetProperty(ref columns, value);
        }

        /// <summary>
        /// The log record as a data table.
        /// </summary>
        public System.Data.DataTable DataTable { get => dataTable; }
    }
}
