/*
 * Rebinds a PlotController so that the mouse wheel zooms one axis at a time and Ctrl with a left
 * drag selects an X range to zoom. Each wheel event builds a new MouseWheelZoomXManipulator and
 * scales the wheel delta into its step. Shift picks the Y axis, and Ctrl, through the 0.1 factor,
 * gives a finer step.
 */
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    namespace manipulator
    {
        public static class MouseWheelZoomCommands
        {
            public static void SetupAxisZoom(this PlotController controller)
            {
                // All four wheel gestures are unbound before binding, so the new commands replace
                // the defaults rather than sit beside them.
                controller.UnbindDefaultZoom();
                controller.Unbind(new OxyMouseWheelGesture(OxyModifierKeys.None));
                controller.Unbind(new OxyMouseWheelGesture(OxyModifierKeys.Shift));
                controller.Unbind(new OxyMouseWheelGesture(OxyModifierKeys.Control));
                controller.Unbind(new OxyMouseWheelGesture(OxyModifierKeys.Shift | OxyModifierKeys.Control));

                controller.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control, RectangleZoomX);
                controller.BindMouseWheel(ZoomAxisWheel);
                controller.BindMouseWheel(OxyModifierKeys.Shift, ZoomAxisWheel);
                controller.BindMouseWheel(OxyModifierKeys.Control, ZoomAxisWheelFine);
                controller.BindMouseWheel(OxyModifierKeys.Shift | OxyModifierKeys.Control, ZoomAxisWheelFine);
            }

            public static IViewCommand<OxyMouseWheelEventArgs> ZoomAxisWheel => new DelegatePlotCommand<OxyMouseWheelEventArgs>(
                    (view, controller, args) => HandleZoomByWheel(view, args)
                );

            public static IViewCommand<OxyMouseWheelEventArgs> ZoomAxisWheelFine => new DelegatePlotCommand<OxyMouseWheelEventArgs>(
                (view, controller, args) => HandleZoomByWheel(view, args, 0.1)
            );

            public static IViewCommand<OxyMouseDownEventArgs> RectangleZoomX => new DelegatePlotCommand<OxyMouseDownEventArgs>((view, controller, args) =>
            {
                controller.AddMouseManipulator(view, new ZoomSelectManipulator(view, true, false, null), args);
            });

            static void HandleZoomByWheel(IPlotView view, OxyMouseWheelEventArgs args, double factor = 1)
            {
                new MouseWheelZoomXManipulator(view)
                {
                    // Example: Delta 120 gives a step of 0.12 and a zoom factor of 1.12. With
                    // Ctrl, the 0.1 factor makes 0.012, which the manipulator triples for
                    // FineControl to 0.036, so the factor is 1.036. Delta -120 gives 1/1.12.
                    Step = args.Delta * 0.001 * factor,
                    ZoomY = args.IsShiftDown,
                    FineControl = args.IsControlDown,
                }.Started(args);
            }
        }
    }
}
