using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    namespace manipulator
    {
        /// <summary>
        /// Mouse Wheel Zoom implementation for axis zoom (different than the oxyplot original one because this one only zooms one axis)
        /// </summary>
        public class MouseWheelZoomXManipulator : MouseManipulator
        {
            public MouseWheelZoomXManipulator(IPlotView plotView) : base(plotView) { }

            /// <summary>
            /// Fine Controll Zoom Step
            /// </summary>
            public bool FineControl { get; set; }

            /// <summary>
            /// Use the y Axis Zoom instead of the X Axis Zoom
            /// </summary>
            public bool ZoomY { get; set; }

            /// <summary>
            /// Zoom Step Value
            /// </summary>
            public double Step { get; set; }

            /// <summary>
            /// Perform Zoom
            /// </summary>
            /// <param name="e">Mouse Event to use</param>
            public override void Started(OxyMouseEventArgs e)
            {
                base.Started(e);
                // Nothing happens, and the event is left unhandled, when neither axis under the
                // pointer allows zoom.
                if ((XAxis != null && XAxis.IsZoomEnabled) || (YAxis != null && YAxis.IsZoomEnabled))
                {
                    DataPoint dp = InverseTransform(e.Position.X, e.Position.Y);

                    // Step is the wheel delta already scaled; a positive value zooms in and a
                    // negative one zooms out.
                    double step = Step;

                    if (FineControl)
                    {
                        // Example: Step 0.012 becomes 0.036, giving a factor of 1.036.
                        step *= 3;
                    }

                    // Maps a step to a factor above 1 for zoom in and the reciprocal for zoom out,
                    // so up and down wheel steps cancel. Example: +0.12 gives 1.12 and -0.12 gives
                    // 1/1.12.
                    if (step > 0)
                    {
                        step = 1 + step;
                    }
                    else
                    {
                        step = 1 / (1 - step);
                    }

                    // With only one axis under the pointer, that axis zooms whatever ZoomY says.
                    if (XAxis == null && YAxis != null)
                    {
                        // Zooming about the pointer's data value keeps that value under the
                        // cursor.
                        YAxis.ZoomAt(step, dp.Y);
                    }
                    else if (YAxis == null && XAxis != null)
                    {
                        XAxis.ZoomAt(step, dp.X);
                    }
                    else if (ZoomY)
                    {
                        YAxis?.ZoomAt(step, dp.Y);
                    }
                    else
                    {
                        XAxis?.ZoomAt(step, dp.X);
                    }

                    PlotView.InvalidatePlot(false);
                    e.Handled = true;
                }
            }
        }
    }
}
