using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Static Class which provides extension functions for the controller <see cref="IController"/>
    /// </summary>
    public static class ManipulatorHelper
    {
        /// <summary>
        /// Adds a Tracker manipulator to the Inputs of the control
        /// </summary>
        /// <param name="vm">The Plot VM to use as base</param>
        /// <param name="finished">The action to run when the selection of the point is complete</param>
        public static void TrackerSelect(MouseManipAnnotPlotViewModel vm, TrackerSelectComplete finished)
        {
            // 100 is passed to TrackerSelectManipulator; its meaning is defined in that class.
            var manip = new TrackerSelectManipulator(vm.Model.PlotView, finished, 100);
            var gesture = new OxyMouseDownGesture(OxyMouseButton.Left);
            // Applies to the next left press only; after that the controller's usual bindings take
            // over again.
            vm.Controller.MouseManipulateOnce(manip, gesture);
        }

        /// <summary>
        /// Adds a zoom select on the chosen axes to the Inputs of the control
        /// </summary>
        /// <param name="vm">The Plot VM to use as base</param>
        /// <param name="finished">The action to run when the selection of the point is complete</param>
        public static void ZoomSelect(PlotViewModel vm, bool x, bool y, System.Action finished)
        {
            // Runs once on the next left press; x and y choose which axes the selection zooms.
            var manip = new ZoomSelectManipulator(vm.Model.PlotView, x, y, finished, false);
            var gesture = new OxyMouseDownGesture(OxyMouseButton.Left);
            vm.Controller.MouseManipulateOnce(manip, gesture);
        }

        /// <summary>
        /// Adds a zoom select to every mouse down event with control modifier
        /// 
        /// Thereby a single mouse down, mouse up replaces the default mouse press zoom
        /// </summary>
        /// <param name="vm">The plot to modify</param>
        public static void AddControlZoomSelect(this PlotControlViewModel vm)
        {
            vm.PlotVM.AddControlZoomSelect();
        }

        /// <summary>
        /// Adds a zoom select to every mouse down event with control modifier
        /// 
        /// Thereby a single mouse down, mouse up replaces the default mouse press zoom
        /// </summary>
        /// <param name="vm">The plot to modify</param>
        public static void AddControlZoomSelect(this IPlotViewModel vm)
        {
            vm.Controller.AddControlZoomSelect();
        }
        
        /// <summary>
        /// Adds a zoom select to every mouse down event with control modifier
        /// 
        /// Thereby a single mouse down, mouse up replaces the default mouse press zoom
        /// </summary>
        /// <param name="controller">The controller to modify</param>
        public static void AddControlZoomSelect(this IController controller)
        {
            // Only Ctrl with left click is bound, so a plain left drag keeps its usual binding.
            controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control, new DelegateViewCommand<OxyMouseDownEventArgs>(MouseDownCtrlZoom));
        }

        private static void MouseDownCtrlZoom(IView view, IController controller, OxyMouseDownEventArgs e)
        {
            // A new manipulator is made for each press; it zooms both axes and has no completion
            // callback.
            controller.AddMouseManipulator(view, new ZoomSelectManipulator((IPlotView)view, true, true, null,false), e);
        }
        
        /// <summary>
        /// Adds a new tracker selection manipulator which replaces a left mouse down event without modifiers
        /// </summary>
        /// <param name="controller">The controller to add the manipulator to</param>
        /// <param name="finished">The action to call when the selection is complete</param>
        public static void AddTrackerSelect(this IController controller, TrackerSelectComplete finished)
        {
            // Replaces the unmodified left mouse down binding, so the default left-click behaviour
            // is lost.
            controller.BindMouseDown(OxyMouseButton.Left,
                new DelegateViewCommand<OxyMouseDownEventArgs>((v, c, e) =>
                    MouseDownTrackerSelect(v, c, e, finished)));
        }

        private static void MouseDownTrackerSelect(IView view, IController controller, OxyMouseDownEventArgs e,
            TrackerSelectComplete finished)
        {
            controller.AddMouseManipulator(view, new TrackerSelectManipulator((IPlotView)view, finished, 100), e);
        }
        

        /// <summary>
        /// Adds a Tracker Hover Manipulator which replaces the default hover manipulator
        /// </summary>
        /// <param name="controller">The controller to add the manipulator to</param>
        public static void AddHoverTrackManipulator(this IController controller)
        {
            // Bound on mouse enter, so the hover manipulator is added each time the pointer enters
            // the view.
            controller.BindMouseEnter(new DelegateViewCommand<OxyMouseEventArgs>((v, c, e) =>
                AddHoverTrackManipulator(v, c, e)));
        }

        /// <summary>
        /// Sets the hover manipulator to the hover tracker manipulator
        /// </summary>
        public static void AddHoverTrackManipulator(IView view, IController controller, OxyMouseEventArgs e)
        {
            controller.AddHoverManipulator(view, new HoverTrackerManipulator((IPlotView)view), e);
        }
    }
}
