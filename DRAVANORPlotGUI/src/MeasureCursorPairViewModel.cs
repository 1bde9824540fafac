using OxyPlot;
using System.Collections.Generic;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Represents a <code>MeasureCursorPair</code> as MVVM VM.
    /// </summary>
    public class MeasureCursorPairViewModel : CursorBaseViewModel
    {
        /// <summary>
        /// The x-Value of the measuring points.
        /// </summary>
        public double XValue { get { return CursorPair.XValue; } }


        /// <summary>
        /// ViewModels of all values measured by this pair of cursors in each series.
        /// </summary>
        public MeasurementViewModel[] Measurements { get; }

        /// <summary>
        /// The <see cref="MeasureCursorPair"/> represented by this <see cref="MeasureCursorPairViewModel"/>.
        /// </summary>
        public MeasureCursorPair CursorPair { get; }

        /// <summary>
        /// The ViewModel of cursor A in this pair.
        /// </summary>
        public MeasureCursorViewModel CursorA { get; }

        /// <summary>
        /// The ViewModel of cursor B in this pair.
        /// </summary>
        public MeasureCursorViewModel CursorB { get; }

        /// <summary>
        /// Creates a new VM for a given <code>MeasureCursorPair</code>.
        /// </summary>
        /// <param name="cursorPair">the VM's model</param>
        /// <param name="seriesVMs">the corresponding VMs for the <code>MeasureCursorPair</code>'s series</param>
        /// <exception cref="System.ObjectDisposedException">if <code>cursorPair</code> is not valid</exception>
        public MeasureCursorPairViewModel(MeasureCursorPair cursorPair, IEnumerable<LineSeriesViewModel> seriesVMs) : base(cursorPair)
        {
            // The view model reads both cursors straight away, so a disposed pair is rejected
            // before anything is built.
            if (!cursorPair.IsValid)
            {
                throw new System.ObjectDisposedException(nameof(cursorPair));
            }
            
            CursorPair = cursorPair;

            // Each cursor view model sets itself as its cursor's handler, so the pair is set back
            // as handler afterwards; otherwise cursor moves would no longer reach the pair and its
            // measurements.
            CursorA = new MeasureCursorViewModel(CursorPair.CursorA, seriesVMs);
            CursorPair.CursorA.Handler = CursorPair;
            CursorB = new MeasureCursorViewModel(CursorPair.CursorB, seriesVMs);
            CursorPair.CursorB.Handler = CursorPair;
            // From now on every update of the pair calls Moved on this view model.
            CursorPair.MoveHandler = this;

            // One measurement view model per series, in the same order as YValues.
            Measurements = new MeasurementViewModel[CursorPair.NumMeasurements];
            for (uint i = 0; i < CursorPair.NumMeasurements; i++)
            {
                Measurements[i] = new MeasurementViewModel(
                    CursorPair.Series[i].GetSeriesVM(seriesVMs),
                    new DataPoint(CursorPair.XValue, CursorPair.YValues[i])
                    );
            }
        }

        /// <inheritdoc/>
        public override void Moved()
        {
            // The cursor views are refreshed before the measurements, and all measurements share
            // the pair's single XValue.
            base.Moved();

            CursorA.Moved();
            CursorB.Moved();
            OnPropertyChanged(nameof(XValue));
            for (uint i = 0; i < CursorPair.NumMeasurements; i++)
            {
                Measurements[i].UpdateData(new DataPoint(CursorPair.XValue, CursorPair.YValues[i]));
            }
        }
    }
}
