using OxyPlot.Series;
using System.Collections.Generic;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Represents a <code>MeasureCursor</code> as MVVM VM.
    /// </summary>
    public class MeasureCursorViewModel : CursorBaseViewModel
    {
        /// <summary>
        /// The <code>MeasureCursor</code> wrapped in this ViewModel.
        /// </summary>
        public MeasureCursor MeasCursor;

        /// <summary>
        /// The VM for the underlaying cursor of this <code>MeasureCursorViewModel</code>.
        /// </summary>
        public AlignedXCursorViewModel CursorVM { get; }

        /// <summary>
        /// ViewModels of all values measured by this cursor in each series.
        /// </summary>
        public MeasurementViewModel[] Measurements { get; }

        /// <summary>
        /// Creates a new VM for a given <code>MeasureCursor</code>.
        /// </summary>
        /// <param name="cursor">the VM's model</param>
        /// <param name="seriesVMs">the corresponding VMs for the <code>MeasureCursor</code>'s series</param>
        public MeasureCursorViewModel(MeasureCursor cursor, IEnumerable<LineSeriesViewModel> seriesVMs) : base(cursor)
        {
            MeasCursor = cursor;

            CursorVM = new AlignedXCursorViewModel(MeasCursor.Cursor);
            // This replaces the handler set when the cursor was created, so from now on this view
            // model receives the cursor's moves.
            MeasCursor.Handler = this;

            Measurements = new MeasurementViewModel[MeasCursor.NumMeasurements];
            // Measurements follow the order of MeasCursor.Series and take their starting points
            // from DataPoints at the same index.
            for (uint i = 0; i < MeasCursor.NumMeasurements; i++)
            {
                Measurements[i] = new MeasurementViewModel(
                    MeasCursor.Series[i].GetSeriesVM(seriesVMs),
                    MeasCursor.DataPoints[i]
                    );
            }
        }

        /// <inheritdoc/>
        public override void Moved()
        {
            CursorVM.Moved();
            // The model is refreshed before base.Moved and the measurements, so they read its
            // current location.
            MeasCursor.Moved();

            base.Moved();

            for (uint i = 0; i < MeasCursor.NumMeasurements; i++)
            {
                // Every measurement gets the same cursor location; the value per series comes from
                // the measurement view model.
                Measurements[i].UpdateData(MeasCursor.Location);
            }
        }
    }
}
