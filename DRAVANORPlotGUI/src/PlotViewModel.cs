/*
 * Base view model around an OxyPlot PlotModel and PlotController. It exposes the model to
 * whichever view matches the selected renderer, and provides a reset-zoom command. It remembers
 * grid and marker state and applies it to axes and XY series. Settings changes are pushed into the
 * model, and series handlers are notified. Most changes end by invalidating the plot, with data
 * re-read only where series data may have changed.
 */
using System;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.GUI;
using DRAVANOR.Plot.GUI.oxy;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.Plot.GUI
{
    public class PlotViewModel : ViewModelBase, IPlotViewModel, IDisposable
    {
        private Renderer _Renderer;
        public Renderer Renderer
        {
            get => _Renderer;
            // The callback runs after the value is set, so both renderer-specific properties are
            // re-read together.
            set => SetProperty(ref _Renderer, value, OnRendererChanged);
        }

        void OnRendererChanged()
        {
            OnPropertiesChanged(nameof(CanvasPlotModel), nameof(SkiaPlotModel));
        }

        /// <summary>
        /// Only one of the two properties is non-null at a time, so only the view bound to the
        /// chosen renderer gets the model; for example, Skia gives SkiaPlotModel = Model and
        /// CanvasPlotModel = null.
        /// </summary>
        public PlotModel CanvasPlotModel => Renderer is Renderer.Canvas ? Model : null;
        public PlotModel SkiaPlotModel => Renderer is Renderer.Skia ? Model : null;

        public Axis YAxis { get; set; }

        /// <summary>
        /// Matches by axis key only; false when no dedicated Y axis is set.
        /// </summary>
        public bool HasYAxis(string key)
        {
            if (YAxis is null)
                return false;
            return this.YAxis.Key == key;
        }

        public bool HasYAxis(Axis axis)
        {
            if (YAxis is null)
                return false;
            return this.YAxis.Key == axis.Key;
        }

        /// <summary>
        /// Protected, so it does not take the place of the interface's public default member.
        /// </summary>
        protected virtual bool CanResetZoom => true;

        public RelayCommand CmdResetZoom { get; }

        private PlotModel model;

        private PlotController controller;

        public PlotModel Model
        {
            get => this.model;
            protected set => this.SetProperty(ref this.model, value);
        }

        /// <summary>
        /// Stored so axes added later with Add get the current grid setting.
        /// </summary>
        public bool GridEnabled { get; private set; }
        public bool MarkersEnabled { get; private set; }
        
        public PlotController Controller 
        {
            get => this.controller;
            protected set => this.SetProperty(ref this.controller, value);
        } 

        /// <summary>
        /// <see cref="Model.Title"/>
        /// </summary>
        public string Title 
        {
            // Reads and writes the model's title directly and raises change notification for
            // Title.
            get => this.Model.Title;
            set
            {
                this.Model.Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        public object SyncRoot => this.Model.SyncRoot;


        public IPlotSeriesEventHandler SeriesEventHandler { get; set; }

        public PlotViewModel(PlotModel model, PlotController controller)
        {
            // Fields are set directly here, so no property-change notifications are raised during
            // construction.
            this.model = model;
            this.controller = controller;
            // The command reads CanResetZoom on each query, so subclasses can override it to
            // disable reset.
            this.CmdResetZoom = new RelayCommand(OnResetZoom, () => CanResetZoom, this);
        }

        public void InvalidatePlot(bool updateData)
        {
            this.Model.InvalidatePlot(updateData);
        }

        public virtual void OnResetZoom()
        {
            // Resets every axis to its default range before absolute bounds are applied below.
            this.Model.ResetAllAxes();
            // With more than one axis, each axis is also set to its absolute bounds after the
            // reset, where such a bound is set (not the unlimited default).
            if (this.Model.Axes.Count > 1)
            {
                foreach (Axis axis in this.Model.Axes)
                {
                    if (axis.AbsoluteMinimum > double.MinValue)
                    {
                        axis.Minimum = axis.AbsoluteMinimum;
                    }
                    if (axis.AbsoluteMaximum < double.MaxValue)
                    {
                        axis.Maximum = axis.AbsoluteMaximum;
                    }
                }
            }

            // Data is re-read after the zoom reset.
            this.Model.InvalidatePlot(true);
        }

        public virtual void UpdateView()
        {
            Model.InvalidatePlot(true);
        }

        public void Dispose()
        {
        }

        public virtual void SettingsUpdated()
        {
            // Applies the current global settings background; each series then reconfigures
            // itself.
            Model.PlotAreaBackground = PlotGUISettings.Current.Plot.PlotAreaBackground;
            foreach (var series in Model.Series)
            {
                series.Configure();
            }
            // Handlers are told after all series are configured, before the redraw.
            SeriesEventHandler?.OnSeriesChanged(PlotSeriesEvent.Configured);

            // The model's sync root is held so the redraw does not overlap other model access.
            lock (SyncRoot)
            {
                Model.InvalidatePlot(updateData: false);
            }
        }

        /// <summary>
        /// Adds the <paramref name="axis"/>.
        /// 
        /// If the axis is a visible vertical axis the grid is updated.
        /// </summary>
        /// <param name="axis">The axis to add</param>
        public void Add(LinearAxis axis)
        {
            // Only visible vertical axes take the stored grid setting; others are added unchanged.
            if (axis.IsAxisVisible && axis.IsVertical())
            {
                axis.UpdateGrid(GridEnabled);
            }

            this.Model.Axes.Add(axis);
        }

        /// <summary>
        /// Updates the visibility of markers for all series.
        /// </summary>
        /// <param name="enable">Whether to enable markers</param>
        public void UpdateMarkers(bool enable)
        {
            this.MarkersEnabled = enable;

            // Only XY-axis series get the marker setting; other series types are skipped.
            foreach (var series in this.Model.Series.Where(s => s is XYAxisSeries).Cast<XYAxisSeries>())
            {
                series.UpdateMarkers(enable);
            }

            // Redraws without re-reading data, since only styling changed.
            this.InvalidatePlot(false);
        }

        /// <summary>
        /// Updates the display of grid for x- and y-axis.
        /// </summary>
        /// <param name="enable">Whether to show grid</param>
        public void UpdateGrid(bool enable)
        {
            GridEnabled = enable;

            // Only the first visible horizontal axis gets the grid.
            Axis a = Model.Axes.FirstOrDefault(axis => axis.IsAxisVisible && axis.IsHorizontal());
            if (a is not null)
            {
                a.UpdateGrid(enable);
            }

            // Without a dedicated Y axis, every visible vertical linear axis gets the grid;
            // otherwise only YAxis does.
            if (this.YAxis is null)
            {
                foreach (LinearAxis axis in Model.Axes.Where(axis => axis.IsAxisVisible && axis.IsVertical() && axis is LinearAxis).Cast<LinearAxis>())
                {
                    axis.UpdateGrid(enable);
                }
            }
            else
            {
                this.YAxis.UpdateGrid(enable);
            }

            this.InvalidatePlot(false);
        }

        public void InvalidatePlot()
        {
            this.InvalidatePlot(true);
        }

        public object GetSyncRoot()
        {
            return this.Model.SyncRoot;
        }

    }
}
