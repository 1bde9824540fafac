using System.Collections.ObjectModel;
using System.Linq;
using OxyPlot.Axes;
using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Cursors of a time plot: adds plain, aligned and measure cursors and delta/average cursor
    /// pairs, removes them, and rebuilds them on the current series when series were created.
    /// It is the clean-up proxy of its cursors: a plot clean-up takes them off the plot, and the
    /// next <see cref="SeriesCreated"/> puts them back at their locations.
    /// </summary>
    public class PlotCursorControlViewModel : ViewModelBase, IPlotAnnotationCleanUpProxy
    {
        private CursorBaseViewModel? selectedCursor;
        private uint pairCount;

        /// <summary>
        /// The plot the cursors are shown in.
        /// </summary>
        public ITimePlotViewModel PlotVM { get; }

        /// <summary>
        /// All cursors of the plot.
        /// </summary>
        public ObservableCollection<CursorBaseViewModel> Cursors { get; } = new();

        /// <summary>
        /// The cursor chosen in the list, the one <see cref="CmdRemoveCursor"/> removes.
        /// </summary>
        public CursorBaseViewModel? SelectedCursor
        {
            get => selectedCursor;
            set => SetExecuteProperty(ref selectedCursor, value);
        }

        public RelayCommand CmdAddCursor { get; }
        public RelayCommand CmdAddAlignedCursor { get; }
        public RelayCommand CmdAddMeasureCursor { get; }
        public RelayCommand CmdAddDeltaCursorPair { get; }
        public RelayCommand CmdAddAverageCursorPair { get; }
        public RelayCommand CmdRemoveCursor { get; }
        public RelayCommand CmdRemoveAllCursors { get; }

        public PlotCursorControlViewModel(ITimePlotViewModel plotVM)
        {
            PlotVM = plotVM;
            CmdAddCursor = new RelayCommand(OnAddCursor, HasSeries, this);
            CmdAddAlignedCursor = new RelayCommand(OnAddAlignedCursor, HasSeries, this);
            CmdAddMeasureCursor = new RelayCommand(OnAddMeasureCursor, HasSeries, this);
            CmdAddDeltaCursorPair = new RelayCommand(OnAddDeltaCursorPair, HasSeries, this);
            CmdAddAverageCursorPair = new RelayCommand(OnAddAverageCursorPair, HasSeries, this);
            CmdRemoveCursor = new RelayCommand(OnRemoveCursor, () => SelectedCursor != null, this);
            CmdRemoveAllCursors = new RelayCommand(OnRemoveAllCursors, () => Cursors.Count > 0, this);
        }

        /// <summary>
        /// The shown line series with data; cursors follow the first of them and measure all.
        /// </summary>
        private LineSeriesViewModel[] GetSeriesVMs()
            => PlotVM.Series.GetLineSeriesVMsWithData().Where(vm => vm.IsVisible).ToArray();

        private bool HasSeries() => GetSeriesVMs().Length > 0;

        /// <summary>
        /// New cursors start in the middle of the visible part of the series' x axis.
        /// </summary>
        private static double GetNewLocation(LineSeriesViewModel vm, Axis timeAxis)
        {
            (double min, double max) = (vm.Model.XAxis ?? timeAxis).GetCenteredRange();
            return (min + max) / 2;
        }

        private void AddNew(CursorBaseViewModel cursorVM, LineSeriesViewModel vm)
        {
            lock (PlotVM.GetSyncRoot())
            {
                PlotVM.Add(cursorVM, vm.Model, GetNewLocation(vm, PlotVM.xAxisTime));
            }
            Cursors.Add(cursorVM);
            OnCanExecuteChanged();
        }

        private void OnAddCursor()
        {
            LineSeriesViewModel[] vms = GetSeriesVMs();
            AddNew(CursorFactory.CreateCursorViewModel(this, null), vms[0]);
        }

        private void OnAddAlignedCursor()
        {
            LineSeriesViewModel[] vms = GetSeriesVMs();
            AddNew(CursorFactory.CreateAlignedCursorViewModel(this, null, vms[0].Model), vms[0]);
        }

        private void OnAddMeasureCursor()
        {
            LineSeriesViewModel[] vms = GetSeriesVMs();
            AddNew(CursorFactory.CreateMeasureCursorViewModel(this, null, vms[0].Model, vms), vms[0]);
        }

        private void OnAddDeltaCursorPair()
        {
            LineSeriesViewModel[] vms = GetSeriesVMs();
            AddNew(CursorFactory.CreateDeltaMeasureCursorViewModel(this, $"P{pairCount++}", vms), vms[0]);
        }

        private void OnAddAverageCursorPair()
        {
            LineSeriesViewModel[] vms = GetSeriesVMs();
            AddNew(CursorFactory.CreateAvgMeasureCursorViewModel(this, $"P{pairCount++}", vms), vms[0]);
        }

        private void OnRemoveCursor()
        {
            CursorBaseViewModel vm = SelectedCursor!;
            SelectedCursor = null;
            Cursors.Remove(vm);
            lock (PlotVM.GetSyncRoot())
            {
                vm.Dispose();
            }
            PlotVM.InvalidatePlot(false);
            OnCanExecuteChanged();
        }

        private void OnRemoveAllCursors()
        {
            SelectedCursor = null;
            CursorBaseViewModel[] vms = Cursors.ToArray();
            Cursors.Clear();
            lock (PlotVM.GetSyncRoot())
            {
                foreach (CursorBaseViewModel vm in vms)
                {
                    vm.Dispose();
                }
            }
            PlotVM.InvalidatePlot(false);
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Applies the current cursor settings to all cursors.
        /// </summary>
        public void SettingsUpdated()
        {
            foreach (CursorBaseViewModel vm in Cursors)
            {
                vm.SettingsUpdated();
            }
        }

        /// <summary>
        /// The plot's series were created anew: every cursor is rebuilt at its location on the
        /// current series (following the first, measuring all). Without a shown series with data
        /// the cursors are dropped.
        /// </summary>
        public void SeriesCreated()
        {
            SelectedCursor = null;
            CursorBaseViewModel[] old = Cursors.ToArray();
            Cursors.Clear();
            LineSeriesViewModel[] vms = GetSeriesVMs();
            CursorBaseViewModel[] renewed = vms.Length > 0 ? CursorFactory.ReConfigure(old, vms) : System.Array.Empty<CursorBaseViewModel>();

            lock (PlotVM.GetSyncRoot())
            {
                foreach (CursorBaseViewModel vm in old)
                {
                    vm.Dispose();
                }
                foreach (CursorBaseViewModel vm in renewed)
                {
                    PlotVM.Add(vm, vms[0].Model, null);
                }
            }

            foreach (CursorBaseViewModel vm in renewed)
            {
                Cursors.Add(vm);
            }
            PlotVM.InvalidatePlot(false);
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Takes the cursor that owns <paramref name="annotation"/> off the plot; it stays in
        /// <see cref="Cursors"/> to be rebuilt by <see cref="SeriesCreated"/>.
        /// </summary>
        public void CleanUp(IPlotAnnotation annotation)
        {
            CursorBaseViewModel? owner = Cursors.FirstOrDefault(vm => ReferenceEquals(vm.Cursor, annotation)
                || (vm is MeasureCursorPairViewModel pair
                    && (ReferenceEquals(pair.CursorPair.CursorA, annotation) || ReferenceEquals(pair.CursorPair.CursorB, annotation))));
            owner?.Cursor.Remove();
        }
    }
}
