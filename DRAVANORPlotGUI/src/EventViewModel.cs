using OxyPlot;
using DRAVANOR.GUI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Class EventViewModelBase represents the base view model for an event in a time series plot.
    /// It provides common functionality for managing event series and data points as well as color event pionts for a color event
    /// </summary>
    public abstract class EventViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Gets the underlying event model base associated with this view model.
        /// </summary>
        public abstract EventModelBase ModelBase { get; }

        /// <summary>
        /// Gets the array of data point view models in the model base.
        /// </summary>
        protected abstract EventDataPointViewModel[] dataBaseVMs { get; }

        /// <summary>
        /// Gets an enumerable collection of data point view models.
        /// </summary>
        public IEnumerable<EventDataPointViewModel> DataBaseVMs => dataBaseVMs;

        /// <summary>
        /// This is a field used to store the currently focus data view model.
        /// </summary>
        public EventDataPointViewModel focusedData = default;

        /// <summary>
        /// Gets or sets the currently focused data point view model.
        /// This property ensures that the focused data point is properly notified of changes.
        /// </summary>
        public EventDataPointViewModel FocusedData
        {
            // The public field focusedData can be written directly, which bypasses both change
            // notification and FocusData; only the setter keeps the model in step.
            get => focusedData;
            private set
            {
                // The model is told about the focus after notification, even when the same value
                // is set again, because FocusData runs unconditionally.
                SetProperty(ref focusedData, value, "FocusedData");

                FocusData();
            }
        }
        /// <summary>
        /// Finds and returns a data point as a view model.
        /// </summary>
        /// <param name="hit">A hit of a <see cref="SeriesTracker"/></param>
        /// <returns>Null, if <paramref name="hit"/> is null or its item is not of type <see cref="DataPoint"/></returns>
        public EventDataPointViewModel GetDataVM(TrackerHitResult hit)
        {
            // Matching is by reference against the model points, so a hit from a point that was
            // replaced by SetData finds no view model and yields null.
            if (hit is not null && hit.Item is EventDataPoint edp)
            {
                if (DataBaseVMs.FirstOrDefault(vm => vm.Model == edp) is EventDataPointViewModel vmp)
                {
                    return vmp;
                }
            }

            return null;
        }

        /// <summary>
        /// Focuses on a specific data point view model.
        /// </summary>
        /// <param name="edvm">The data point view model to focus on.</param>
        public void FocusData(EventDataPointViewModel edvm)
        {
            FocusedData = edvm;
        }

        /// <summary>
        /// Focuses on the currently selected data point, if any.
        /// </summary>
        private void FocusData()
        {
            // Setting focus to null only clears the view model's selection; the model keeps
            // whatever point it last focused.
            if (FocusedData is null)
            {
                return;
            }

            ModelBase.FocusData(FocusedData.Model);
        }

        /// <summary>
        /// Gets the title of the event.
        /// </summary>
        public string Title => ModelBase.Title;

        /// <summary>
        /// Gets the plot model associated with this view model.
        /// </summary>
        public PlotModel PlotModel => ModelBase.PlotModel;

        /// <summary>
        /// Gets the plot controller associated with this view model.
        /// </summary>
        public PlotController Controller => controller;

        private readonly PlotController controller;

        /// <summary>
        /// Gets the time stamp of the earliest data point in the underlying data source.
        /// </summary>
        public DateTime First => ModelBase.DataSourceBase.First;
        /// <summary>
        /// Gets the time stamp of the latest data point in the underlying data source.
        /// </summary>
        public DateTime Last => ModelBase.DataSourceBase.Last;
        /// <summary>
        /// Gets the number of data points in the underlying data source.
        /// </summary>
        public int Count => ModelBase.DataSourceBase.Count;

        /// <summary>
        /// Reset different data fields that provide information about the current data.
        /// </summary>
        public void ResetData()
        {
            // First, Last and Count are computed from the data source, so they must be
            // re-announced by name after the data changes or bindings keep stale values.
            OnPropertyChanged("First");
            OnPropertyChanged("Last");
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventViewModelBase"/> class.
        /// </summary>
        public EventViewModelBase()
        {
            // Each event gets its own controller so input bindings can differ per plot.
            this.controller = new PlotController();
        }
    }

    /// <summary>
    /// Class EventViewModel represents the view model for an <see cref="EventModel"/> that does not use colors.
    /// </summary>
    /// <remarks>
    /// <see cref="EventViewModel"/> provides basic time event functionality with standard data points.
    /// </remarks>
    public class EventViewModel : EventViewModelBase
    {
        /// <summary>
        /// Gets the underlying event model associated with this view model.
        /// </summary>
        public override EventModelBase ModelBase => Model;

        /// <summary>
        /// Gets the <see cref="EventModel"/> associated with this view model.
        /// </summary>
        public EventModel Model { get; }

        /// <summary>
        /// Gets the array of data point view models in the event model.
        /// </summary>
        protected override EventDataPointViewModel[] dataBaseVMs => DataVMs;

        /// <summary>
        /// Gets the array of data point view models in the event model.
        /// </summary>
        public EventDataPointViewModel[] DataVMs { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventViewModel"/> class.
        /// </summary>
        /// <param name="model">The event model associated with this view model.</param>
        public EventViewModel(EventModel model)
        {
            Model = model;
            SetVMs();
        }

        /// <summary>
        /// Sets the underlying data given by this event.
        /// </summary>
        /// <param name="dp">The data to set (may be empty).</param>
        public void SetData(EventColorDataPoint[] dp)
        {
            // The order matters: the model must hold the new data before the view models are
            // rebuilt from its data source.
            Model.SetData(dp);
            ResetData();
            SetVMs();
        }

        /// <summary>
        /// Initializes all view models.
        /// </summary>
        [MemberNotNull("DataVMs")]
        private void SetVMs()
        {
            // An empty source maps to the shared empty array, so DataVMs is never null after
            // construction.
            if (Model.DataSource.Count == 0)
            {
                DataVMs = Array.Empty<EventDataPointViewModel>();
            }
            else
            {
                // The array length is read from DataSourceBase while items come from DataSource;
                // both must report the same count.
                DataVMs = new EventDataPointViewModel[Model.DataSourceBase.Count];
                for (int i = 0; i < DataVMs.Length; i++)
                {
                    // View models are rebuilt from scratch, so any previously focused view model
                    // no longer appears in DataVMs after new data is set.
                    DataVMs[i] = new EventDataPointViewModel(Model.DataSource[i]);
                }
            }

            // The array reference itself is replaced, so bindings need this notification to pick
            // up the new list.
            OnPropertyChanged("DataVMs");
        }
    }
    /// <summary>
    /// Abstract class ColorEventBaseViewModel represents the base view model for events in a time series plot that use color values by default in <see cref="EventColorDataPointViewModel"/>.
    /// It provides common functionality for managing event series and color event points for color events.
    /// </summary>
    /// <seealso cref="EventColorDataSourceBase"/>
    public abstract class ColorEventBaseViewModel : EventViewModelBase
    {
        /// <summary>
        /// Gets the underlying event model base associated with this view model.
        /// </summary>
        public override EventModelBase ModelBase => ColorModelBase;

        /// <summary>
        /// Gets the underlying event model base for color events associated with this view model.
        /// </summary>
        public ColorEventModelBase ColorModelBase { get; }

        /// <summary>
        ///  Gets the array of data point view models in the corresponding <see cref="EventColorDataSourceBase"/>, which is <see cref="EventColorDataPointViewModel"/>.
        /// </summary>
        protected override EventDataPointViewModel[] dataBaseVMs => DataVMs;

        /// <summary>
        /// Gets the array of data point view models in the model base.
        /// </summary>
        public EventColorDataPointViewModel[] DataVMs { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorEventBaseViewModel"/> class with a specified model.
        /// </summary>
        /// <param name="model">The color event model base associated with this view model.</param>
        public ColorEventBaseViewModel(ColorEventModelBase model)
        {
            ColorModelBase = model;
            SetVMs();
        }

        /// <summary>
        /// Sets the underlying color data given by this event.
        /// </summary>
        /// <param name="dp">The color event data points to set (may be empty).</param>
        public void SetData(EventColorDataPoint[] dp)
        {
            // As in EventViewModel, the model is updated first, then the counts are re-announced,
            // then the view models are rebuilt from the new source.
            ColorModelBase.SetData(dp);
            ResetData();
            SetVMs();
        }

        /// <summary>
        /// Initializes all view models.
        /// </summary>
        [MemberNotNull("DataVMs")]
        private void SetVMs()
        {
            // With no points, the color axis is never consulted, so an unset axis only fails once
            // data exists.
            if (ColorModelBase.ColorDataSourceBase.Count == 0)
            {
                DataVMs = Array.Empty<EventColorDataPointViewModel>();
            }
            else
            {
                DataVMs = new EventColorDataPointViewModel[ColorModelBase.ColorDataSourceBase.Count];
                for (int i = 0; i < DataVMs.Length; i++)
                {
                    // A missing color axis throws per data point during construction or SetData,
                    // leaving DataVMs unassigned for that call.
                    DataVMs[i] = new EventColorDataPointViewModel(ColorModelBase.ColorDataSourceBase[i],
                        ColorModelBase.cAxis ?? throw new ArgumentException($"Model not setup properly","ColorModelBase"));
                }
            }

            OnPropertyChanged("DataVMs");
        }
    }
}
