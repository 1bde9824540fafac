/*
 * Contract for a plot view model: zoom reset command, controller, grid and marker toggles, plot
 * invalidation, settings refresh and the model's sync root for locking. Property changes and
 * command can-execute changes are raised to the view.
 */
using System.ComponentModel;
using OxyPlot;
using OxyPlot.Axes;
using DRAVANOR.GUI;

namespace DRAVANOR.Plot.GUI
{
    public interface IPlotViewModel : INotifyPropertyChanged, ICanExecuteChangedSource
    {
        /// <summary>
        /// The default returns true and is reached only through the interface unless an implementer
        /// declares its own public member.
        /// </summary>
        public bool CanResetZoom => true;
        public RelayCommand CmdResetZoom { get; }

        public PlotController Controller { get; }

        IPlotSeriesEventHandler SeriesEventHandler { get; set; }

        void UpdateGrid(bool enable);

        void UpdateMarkers(bool enable);

        /// <summary>
        /// updateData true makes OxyPlot re-read series data; false only redraws.
        /// </summary>
        void InvalidatePlot(bool updateData);

        void InvalidatePlot();

        void UpdateView();

        void OnResetZoom();

        void SettingsUpdated();

        object GetSyncRoot();

        public Renderer Renderer { get; set; }
    }
}
