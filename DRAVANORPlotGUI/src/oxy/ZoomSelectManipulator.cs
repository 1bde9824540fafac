/*
 * Lets the user drag a rectangle over the plot and then zooms the chosen axes to it. The
 * constructor picks the axes and adds a semi-transparent rectangle, plus an optional text label,
 * to the model at once. Started and Delta clamp the mouse position to the plot area, grow the
 * selection from the first point and redraw the rectangle. Completed applies the zoom under the
 * model's sync lock, removes the annotations and calls the optional Finished callback. Dispose
 * removes the annotations.
 */
using System;
using System.Text;
using System.Linq;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Mouse manipulator to select an area for zooming
    /// </summary>
    public class ZoomSelectManipulator : PlotManipulator<OxyMouseEventArgs>, IDisposable
    {

        private readonly Action Finished;
        /// <summary>
        /// Whether each dimension is zoomed. A dimension stays off when no matching axis is found,
        /// whatever the constructor argument.
        /// </summary>
        private readonly bool X, Y;

        private DataPoint Start = DataPoint.Undefined;
        private DataPoint Cur = DataPoint.Undefined;
        /// <summary>
        /// The normalized selection: s holds the lower and e the higher bounds, with infinities in
        /// any dimension that is off.
        /// </summary>
        private (DataPoint s, DataPoint e) Rect;

        private readonly RectangleAnnotation selectRectangle;
        private readonly TextAnnotation? selectText;

        PlotModel PlotModel => PlotView.ActualModel;

        public ZoomSelectManipulator(IPlotView plotView, bool x, bool y, Action finished, bool annotate = false) : base(plotView)
        {
            // The first visible horizontal axis becomes XAxis even when x is false, since
            // InverseTransform needs it.
            if (PlotModel.Axes.GetFirstVisibleHorizontal() is Axis a)
            {
                XAxis = a;
                X = x;
            }
            else
            {
                X = false;
            }

            // The Y axis comes from GetFirstVerticalFullScale, and its key ties the rectangle to
            // that axis.
            if (PlotModel.Axes.GetFirstVerticalFullScale() is Axis b)
            {
                YAxis = b;
                Y = y;
            }
            else
            {
                Y = false;
            }

            Finished = finished;

            selectRectangle = new RectangleAnnotation { Fill = OxyColor.FromAColor(127, OxyColors.Blue), XAxisKey = XAxis?.Key };


            // Enabled dimensions start at zero width. Disabled ones keep the annotation's own
            // bounds until UpdateAnnotations writes infinities.
            if (X)
            {
                selectRectangle.MinimumX = 0;
                selectRectangle.MaximumX = 0;
            }

            selectRectangle.YAxisKey = YAxis?.Key;
            if (Y)
            {
                selectRectangle.MinimumY = 0;
                selectRectangle.MaximumY = 0;
            }

            // The annotations join the model here, so building the manipulator already changes the
            // plot, and RemoveAnnot or Dispose must take them out.
            PlotModel.Annotations.Add(selectRectangle);
            if (annotate)
            {
                selectText = new TextAnnotation { ClipByXAxis = true, ClipByYAxis = true };
                PlotModel.Annotations.Add(selectText);
            }
            else
            {
                selectText = null;
            }
        }

        private void UpdateDataPoints(ScreenPoint screenPoint)
        {
            // Box clamps the point into the plot area, so dragging outside it still yields a
            // selection edge at the border.
            screenPoint = PlotModel.PlotArea.Box(screenPoint);
            DataPoint dp = InverseTransform(screenPoint.X, screenPoint.Y);
            if (!Start.IsDefined())
            {
                Start = dp;
            }
            Cur = dp;
            Rect = GetRect();
        }

        private (DataPoint s, DataPoint e) GetRect()
        {
            // Example with X only: Start.X 5 and Cur.X 2 give s (2, -inf) and e (5, +inf).
            return (new DataPoint(X ? Math.Min(Start.X, Cur.X) : double.NegativeInfinity,
                                              Y ? Math.Min(Start.Y, Cur.Y) : double.NegativeInfinity),
                                         new DataPoint(X ? Math.Max(Start.X, Cur.X) : double.PositiveInfinity,
                                                       Y ? Math.Max(Start.Y, Cur.Y) : double.PositiveInfinity));
        }

        private void UpdateZoomX()
        {
            // A plain click gives equal bounds, so no zoom takes place.
            if (XAxis.IsZoomEnabled && Rect.s.X < Rect.e.X)
            {
                XAxis.Zoom(Rect.s.X, Rect.e.X);
            }
        }

        private void UpdateZoomY()
        {
            if (YAxis.IsZoomEnabled && Rect.s.Y < Rect.e.Y)
            {
                // The selection is turned into screen coordinates with the chosen Y axis and then
                // applied to every vertical axis, so each one zooms to the same screen band in its
                // own units.
                double start = YAxis.Transform(Rect.s.Y);
                double end = YAxis.Transform(Rect.e.Y);
                foreach (Axis yAxis in PlotModel.Axes.Where(el => !el.IsHorizontal()))
                {
                    UpdateZoomY(yAxis, start, end);
                }
            }
        }

        private static void UpdateZoomY(Axis yAxis, double start, double end)
        {
            yAxis.Zoom(yAxis.InverseTransform(start), yAxis.InverseTransform(end));
        }

        private void RemoveAnnot()
        {
            if (selectText != null)
            {
                PlotModel?.Annotations.Remove(selectText);
            }

            if (selectRectangle != null)
            {
                PlotModel?.Annotations.Remove(selectRectangle);
            }

            PlotView.InvalidatePlot(true);
        }

        private void UpdateZoom()
        {
            // The zoom and the annotation removal run while holding the model's sync root, so
            // other holders of that lock never see one without the other.
            lock (PlotModel.GetSyncRoot())
            {

                if (X)
                {
                    UpdateZoomX();
                }
                if (Y)
                {
                    UpdateZoomY();
                }
                RemoveAnnot();
            }
        }

        private static bool IsValid(double num){
            return !double.IsInfinity(num) && !double.IsNaN(num);
        }

        private bool RectIsValid()
        {
            // True when any enabled dimension has finite bounds. NaN from an undefined Start fails
            // this check.
            return (X && IsValid(Rect.s.X) && IsValid(Rect.e.X)) || (Y && IsValid(Rect.s.Y) && IsValid(Rect.e.Y));
        }

        private void UpdateAnnotations()
        {
            if (RectIsValid())
            {
                StringBuilder? sb = null;
                if (selectText != null)
                {
                    selectText.TextPosition = Cur;
                    sb = new StringBuilder();
                    // Example with X only, s.X 1.23456 and e.X 2.5: the text reads "Zoom to(
                    // 1.235;2.500" followed by a line break.
                    sb.Append("Zoom to( ");
                    if (X)
                    {
                        _ = sb.Append($"{Rect.s.X:F3}");
                    }

                    if (X && Y)
                    {
                        _ = sb.Append('/');
                    }

                    if (Y)
                    {
                        _ = sb.Append($"{Rect.s.Y:F3}");
                    }


                    _ = sb.Append(';');

                    if (X)
                    {
                        _ = sb.Append($"{Rect.e.X:F3}");
                    }

                    if (X && Y)
                    {
                        _ = sb.Append('/');
                    }

                    if (Y)
                    {
                        _ = sb.Append($"{Rect.e.Y:F3}");
                    }


                    _ = sb.AppendLine();
                }

                // The text is built outside the lock, and only the writes to the annotations
                // happen while holding it.
                lock (PlotModel.GetSyncRoot())
                {
                    if (selectText != null && sb != null)
                    {
                        selectText.Text = sb.ToString();
                    }
                    selectRectangle.MinimumX = Rect.s.X;
                    selectRectangle.MinimumY = Rect.s.Y;
                    selectRectangle.MaximumX = Rect.e.X;
                    selectRectangle.MaximumY = Rect.e.Y;
                    PlotView.InvalidatePlot(true);
                }
            }

        }

        #region Callbacks

        /// <summary>
        /// Mouse Manipulation completed
        /// </summary>
        /// <param name="e">Mouse Event</param>
        public override void Completed(OxyMouseEventArgs e)
        {
            e.Handled = true;
            // With no model, the annotations are only removed: no zoom is applied and Finished is
            // not called.
            if (PlotModel == null)
            {
                RemoveAnnot();
            }
            else
            {
                // The release position is included, so the zoom matches where the button was let
                // go rather than the last Delta.
                UpdateDataPoints(e.Position);
                UpdateZoom();
                PlotView.HideTracker();
                // Finished may be null, as RectangleZoomX passes it.
                Finished?.Invoke();
            }
        }

        /// <summary>
        /// Mouse position changed
        /// </summary>
        /// <param name="e">Mouse Event</param>
        public override void Delta(OxyMouseEventArgs e)
        {
            e.Handled = true;
            UpdateDataPoints(e.Position);
            UpdateAnnotations();
        }

        public override void Started(OxyMouseEventArgs e)
        {
            e.Handled = true;
            // On a fresh manipulator this sets Start, since Start is still undefined.
            UpdateDataPoints(e.Position);
            UpdateAnnotations();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (selectText != null)
            {
                _ = PlotModel.Annotations.Remove(selectText);
            }

            _ = PlotModel.Annotations.Remove(selectRectangle);
        }

        #endregion
    }
}
