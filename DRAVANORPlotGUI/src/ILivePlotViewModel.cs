using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using OxyPlot.Annotations;
using OxyPlot;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI
{

    /// <summary>
    /// Annotation Handler Interface
    /// </summary>
    public interface IAnnotationHandler
    {
        /// <summary>
        /// Add a plot annotation
        /// </summary>
        /// <param name="annotation">Annotation to add</param>
        void Add(IPlotAnnotation annotation);

        /// <summary>
        /// Remove an annotation
        /// </summary>
        /// <param name="annotation">Annotation to remove</param>
        /// <returns>Success</returns>
        bool Remove(IPlotAnnotation annotation);
    }

    /// <summary>
    /// Hittest Annotation Handler Interface
    /// </summary>
    public interface IHittableAnnotationHandler
    {
        /// <summary>
        /// Add Hittable Element
        /// </summary>
        /// <param name="annotation">Hittable Annotation</param>
        void Add(IHittableAnnotation annotation);

        /// <summary>
        /// Remove Hittable Element
        /// </summary>
        /// <param name="annotation">Hittable Annotation</param>
        /// <returns>Success</returns>
        bool Remove(IHittableAnnotation annotation);
    }

    /// <summary>
    /// Plot Series Event
    /// </summary>
    public enum PlotSeriesEvent
    {
        /// <summary>
        /// Series were cleared
        /// </summary>
        Cleared,
        /// <summary>
        /// Series were created
        /// </summary>
        Created,
        /// <summary>
        /// Series were configured
        /// </summary>
        Configured,
        /// <summary>
        /// Series were hidden
        /// </summary>
        Hide,
        /// <summary>
        /// Series were shown
        /// </summary>
        Show,
        /// <summary>
        /// The configuration of the series' source changed, and with it the series
        /// </summary>
        TypeChange,
    }

    /// <summary>
    /// Series Event arguemnts
    /// </summary>
    public ref struct PlotSeriesEventArgs
    {
        /// <summary>
        /// Series Event
        /// </summary>
        public PlotSeriesEvent ev;
    }

    /// <summary>
    /// Series Event Callback
    /// </summary>
    /// <param name="e">Series Event Args</param>
    public delegate void PlotSeriesEventCallback(PlotSeriesEventArgs e);

    /// <summary>
    /// Live Plot Tick Event
    /// </summary>
    /// <param name="vm">Live Plot View Model</param>
    public delegate void LivePlotTickEvent(LivePlotViewModel vm);

    /// <summary>
    /// Plot Series Event Handler Interface
    /// </summary>
    public interface IPlotSeriesEventHandler
    {
        /// <summary>
        /// Series Changed Event
        /// </summary>
        event PlotSeriesEventCallback SeriesChanged;
        /// <summary>
        /// Helper to Emit Event
        /// </summary>
        /// <param name="ev"></param>
        void OnSeriesChanged(PlotSeriesEvent ev);
    }

    /// <summary>
    /// Live Plot Controller Interface
    /// </summary>
    public interface ILivePlotController
    {
        /// <summary>
        /// Start Command
        /// </summary>
        System.Windows.Input.ICommand CmdStart { get; }

        /// <summary>
        /// Stop Command
        /// </summary>
        System.Windows.Input.ICommand CmdStop { get; }
    }


    /// <summary>
    /// Live Plot View Model Interface
    /// </summary>
    public interface ILivePlotViewModel : ITimePlotViewModel, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Setup default View
        /// </summary>
        public void InitView();

        /// <summary>
        /// Live Plot is active?
        /// </summary>
        public bool IsActive { get; }

        /// <summary>
        /// Start Live Plot
        /// </summary>
        public void Start();

        /// <summary>
        /// Stop Live Plot
        /// </summary>
        public void Stop();

        /// <summary>
        /// Max Time used for Auto Zoom
        /// </summary>
        public double MaxRangeTime { get; set; }

        /// <summary>
        /// Max Time used for Auto Zoom, provided as string
        /// </summary>
        public string MaxRangeTimeS { get; set; }

        /// <summary>
        /// Auto Pan Enabled?
        /// </summary>
        public bool AutoPan { get; set; }

        /// <summary>
        /// Auto Zoom Enabled?
        /// </summary>
        public bool AutoZoom { get; set; }

        /// <summary>
        /// Auto View Enabled?
        /// </summary>
        public bool IsAutoView { get; }
    }

    /// <summary>
    /// Singel Cursor Plot Annotation
    /// </summary>
    public interface ISingleCursor: ICursor
    {
        /// <summary>
        /// Cursor is valid?
        /// </summary>
        [MemberNotNullWhen(true, nameof(Line))]
        bool IsValid { get; }

        /// <summary>
        /// Plot Line Annotation
        /// </summary>
        LineAnnotation Line { get; }

        /// <summary>
        /// Move Cursor to new Location
        /// </summary>
        /// <param name="loc">New Cursor Location</param>
        void Move(double loc);
    }

    /// <summary>
    /// Cursor Annotation
    /// </summary>
    public interface ICursor : IDisposable, IHittableAnnotation
    {
        /// <summary>
        /// Plot Annotation Clean Up Proxy
        /// </summary>
        IPlotAnnotationCleanUpProxy Proxy { get; }

        /// <summary>
        /// Current Cursor Location
        /// </summary>

        double Location { get; }

        /// <summary>
        /// Untisfied Measurement Value of the Cursor
        /// </summary>
        string UnitValue { get; }

        /// <summary>
        /// Untisfied Measurement Location of the Cursor
        /// </summary>
        string UnitLocation { get; }

        /// <summary>
        /// Cursor Title
        /// </summary>
        string Title { get; }
        /// <summary>
        /// Cursor Sub Title
        /// </summary>
        string SubTitle { get; }

        /// <summary>
        /// Cursor Measurement Header 
        /// </summary>
        string Header { get; }

        /// <summary>
        /// Cursor is a Horizontal Cursor?
        /// </summary>
        bool IsHorizontal { get; }

        /// <summary>
        /// Cursor is Valid?
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Cursor is added to the Plot Model?
        /// </summary>
        bool IsAdded { get; }

        /// <summary>
        /// Cursor Move Handler
        /// </summary>
        ICursorMoveHandler Handler { get; set; }

        /// <summary>
        /// Add Cursor to Plot Model
        /// </summary>
        /// <param name="hitTestProvider">Hittest Annotation Handler</param>
        /// <param name="XAxisKey">X Axis Key</param>
        /// <param name="YAxisKey">Y Axis Key</param>
        /// <param name="loc">Cursor Location</param>
        void Add(IHittableAnnotationHandler hitTestProvider, string XAxisKey, string? YAxisKey, double? loc);

        /// <summary>
        /// Remove the Cursor
        /// </summary>
        void Remove();

        /// <summary>
        /// Current Cursor Location to Text
        /// </summary>
        /// <returns>Formatted Location Description</returns>
        string GetLocationText();

        /// <summary>
        /// Cursor Settings Updated
        /// </summary>
        void SettingsUpdated();
    }

    /// <summary>
    /// Cursor Move Handler
    /// </summary>
    public interface ICursorMoveHandler
    {
        /// <summary>
        /// Process Cursor Move Event
        /// </summary>
        void Moved();
    }

    /// <summary>
    /// Hittable Annotation Element
    /// </summary>
    public interface IHittableElement
    {
        /// <summary>
        /// Annotation Element
        /// </summary>
        Element Element { get; }

        /// <summary>
        /// Process Hit Event
        /// </summary>
        /// <param name="element">Hittable Element</param>
        /// <param name="view">Plot View</param>
        /// <param name="controller">Plot Controller</param>
        /// <param name="e">Mouse Event</param>
        void HandleHit(Element element, IView view, IController controller, OxyMouseDownEventArgs e);
    }

    /// <summary>
    /// Time Plot View Model Interface
    /// </summary>
    public interface ITimePlotViewModel : IMouseManipAnnotPlotViewModel
    {
        /// <summary>
        /// Set an Active Series List
        /// </summary>
        /// <param name="vms">Series Data</param>
        public void SetActiveSeries(IEnumerable<XYAxisSeriesViewModel> vms);

        /// <summary>
        /// Add Actvie Series to the List
        /// </summary>
        /// <param name="vms">Series Data</param>
        public void AddActiveSeries(IEnumerable<XYAxisSeriesViewModel> vms);

        /// <summary>
        /// Add Actvie Series to the List
        /// </summary>
        /// <param name="vm">Series Data</param>
        public void AddActiveSeries(XYAxisSeriesViewModel vm);

        /// <summary>
        /// Series List
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<XYAxisSeriesViewModel> Series { get; }

        /// <summary>
        /// Active Series List
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<XYAxisSeriesViewModel> ActiveSeries { get; }

        /// <summary>
        /// Time Range Provider
        /// </summary>
        public oxy.ITimeRangeProvider TimeRangeProvider { get; }

        /// <summary>
        /// Use DateTime for the TimeAxis 
        /// </summary>
        public bool DefaultDateTimeAxis { get; set; }

        /// <summary>
        /// Y Axis for Cursor 
        /// </summary>
        public LinearAxis yAxisCursor { get; }

        /// <summary>
        /// X Axis for Time
        /// </summary>
        public LinearAxis xAxisTime { get; }

        /// <summary>
        /// Set the Time Axis
        /// </summary>
        /// <param name="dateTime">Use DateTime represenation</param>
        /// <param name="resetZoom">Reset Zoom</param>
        public void SetTimeAxis(bool dateTime, bool resetZoom);

        /// <summary>
        /// Is Time Axis a DateTime Axis?
        /// </summary>
        public bool IsDateTimeAxis { get; }

        /// <summary>
        /// Invalidate Plot
        /// </summary>
        public void Invalidate();

        /// <summary>
        /// Current minimum X Value of the  Zoom Range
        /// </summary>
        public double XMin { get; set; }

        /// <summary>
        /// Current maximum X Value of the  Zoom Range
        /// </summary>
        public double XMax { get; set; }

        /// <summary>
        /// Update the Time Axis Settings
        /// </summary>
        public void UpdateTimeAxisSettings();

        /// <summary>
        /// Add Actvie Series to the List
        /// </summary>
        /// <param name="series">Series Data</param>
        public void Add(XYAxisSeriesViewModel series);

        /// <summary>
        /// Add Actvie Series to the List
        /// </summary>
        /// <param name="series">Series Data</param>
        public void AddActive(XYAxisSeriesViewModel series);

        /// <summary>
        /// Remove Active Series
        /// </summary>
        /// <param name="vm">Series View Model</param>
        public void Remove(XYAxisSeriesViewModel vm);

        /// <summary>
        /// Plot View
        /// </summary>
        public IPlotView PlotView { get; }
    }

    /// <summary>
    /// Interface for Mouse Manipulators
    /// </summary>
    public interface IMouseManipulatorReceiver
    {
        /// <summary>
        /// Set a Mouse Manipulator to the Plot
        /// </summary>
        /// <param name="manipulator">Mouse Manipulator</param>
        void SetManipulatorOnce(MouseManipulator? manipulator);
    }

    /// <summary>
    /// Plot Annotation Base
    /// </summary>
    public interface IPlotAnnotation
    {
        /// <summary>
        /// Annotation Element
        /// </summary>
        Annotation Annotation { get; }

        /// <summary>
        /// Clean Up Plot Annotation
        /// </summary>
        void CleanUp();
    }

    /// <summary>
    /// Plot Cleanup Proxy
    /// </summary>
    public interface IPlotAnnotationCleanUpProxy
    {
        /// <summary>
        /// Register Annotation to Clean Up
        /// </summary>
        /// <param name="annotation">Annotation To Clean Up</param>
        void CleanUp(IPlotAnnotation annotation);
    }

    /// <summary>
    /// Mouse Manipulators and Plot Annotations Plot View Model
    /// </summary>
    public interface IMouseManipAnnotPlotViewModel : IPlotViewModel, IMouseManipulatorReceiver, IAnnotationHandler, IHittableAnnotationHandler
    {
        /// <summary>
        /// Clean-up entry point for the whole view model.
        /// </summary>
        void CleanUp();
    }

    /// <summary>
    /// Renderer Mode 
    /// </summary>
    public enum Renderer
    {
        /// <summary>
        /// Explicit values, so a stored or configured number maps to the same renderer.
        /// </summary>
        Skia = 0,
        Canvas = 1
    }

}
