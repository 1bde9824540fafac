using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using OxyPlot;
using OxyPlot.Axes;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Helper methods for <see cref="Axis"/>.
  /// </summary>
  public static class AxisExtensions
  {
    /// <summary>
    /// Converts a <paramref name="screenPoint"/> to a double, by selecting the x, or y component of the <paramref name="screenPoint"/>,
    /// depending on the direction of <paramref name="axis"/>. 
    /// </summary>
    /// <param name="axis">Describes the direction if the given <paramref name="screenPoint"/>.</param>
    /// <param name="screenPoint">The point to convert.</param>
    /// <returns>The axis value of the selected component.</returns>
    public static double GetCoord(this Axis axis, ScreenPoint screenPoint)
    {
      if (axis.IsHorizontal())
      {
        // Screen X is inverse-transformed for horizontal axes and screen Y otherwise, giving a
        // value in data units, not pixels.
        return axis.InverseTransform(screenPoint.X);
      }
      else
      {
        return axis.InverseTransform(screenPoint.Y);
      }
    }
    /// <summary>
    /// Converts a <paramref name="dataPoint"/> to a double, by selecting the x, or y component of the <paramref name="dataPoint"/>,
    /// depending on the direction of <paramref name="axis"/>. 
    /// </summary>
    /// <param name="axis">Describes the direction if the given <paramref name="dataPoint"/>.</param>
    /// <param name="dataPoint">The point to convert.</param>
    /// <returns>The selected component of <paramref name="dataPoint"/>.</returns>
    public static double GetCoord(this Axis axis, DataPoint dataPoint)
    {
      if (axis.IsHorizontal())
      {
        return dataPoint.X;
      }
      else
      {
        return dataPoint.Y;
      }
    }
    /// <summary>
    /// Query if a value is in the visible range of the <paramref name="axis"/>.
    /// </summary>
    /// <param name="axis">The axis to check.</param>
    /// <param name="coordinate">The value to check.</param>
    /// <returns><c>true</c> if the value is in the visible range of the <paramref name="axis"/>.</returns>
    public static bool IsOnActual(this Axis axis, double coordinate)
    {
      // Both bounds are exclusive, so a value exactly on the visible minimum or maximum counts as
      // outside.
      return (coordinate > axis.ActualMinimum && coordinate < axis.ActualMaximum);
    }
    /// <inheritdoc cref="IsOnActual(Axis, double)"/>
    /// <param name="dataPoint">The value to check.</param>
    public static bool IsOnActual(this Axis axis, DataPoint dataPoint)
    {
      return IsOnActual(axis, GetCoord(axis, dataPoint));
    }
    /// <inheritdoc cref="IsOnActual(Axis, double)"/>
    /// <param name="screenPoint">The value to check.</param>
    public static bool IsOnActual(this Axis axis, ScreenPoint screenPoint)
    {
      return IsOnActual(axis, GetCoord(axis, screenPoint));
    }
    /// <summary>
    /// Tries to get the first <paramref name="axis"/>'s value that is in the visible range of the <paramref name="axis"/>.
    /// </summary>
    /// <param name="axis">The axis to check.</param>
    /// <param name="coord">The value to check.</param>
    /// <param name="value">The outputted value, which is <paramref name="coord"/> if <c>true</c> is returned, or Double.NaN if <c>false</c>.</param>
    /// <returns>
    /// <c>true</c> if the <paramref name="coord"/> is the first <paramref name="axis"/>' value that is in the visible range of the <paramref name="axis"/>,
    ///  returns <c>false</c> otherwise.
    ///  </returns>
    public static bool TryGetActualCoord(this Axis axis, double coord, out double value)
    {
      // NaN is the out value on failure so a caller that ignores the result gets a value that
      // poisons later arithmetic instead of a plausible number.
      bool result = axis.IsOnActual(coord);
      if (result)
        value = coord;
      else
        value = double.NaN;
      return result;
    }
    /// <inheritdoc cref="TryGetActualCoord(Axis,double,out double)"/>
    /// <param name="dataPoint">The value to check.</param>
    public static bool TryGetActualCoord(this Axis axis, DataPoint dataPoint, out double value)
    {
      return axis.TryGetActualCoord(axis.GetCoord(dataPoint), out value);
    }
    /// <inheritdoc cref="TryGetActualCoord(Axis,double,out double)"/>
    /// <param name="screenPoint">The screen point to check.</param>
    public static bool TryGetActualCoord(this Axis axis, ScreenPoint screenPoint, out double value)
    {
      return axis.TryGetActualCoord(axis.GetCoord(screenPoint), out value);
    }
    /// <summary>
    /// The range covered by the <paramref name="axis"/>.
    /// </summary>
    /// <param name="axis">The axis to check.</param>
    /// <returns>The distance between <see cref="Axis.ActualMinimum"/> and <see cref="Axis.ActualMaximum"/> of the <paramref name="axis"/>.</returns>
    public static double ActualRange(this Axis axis)
    {
      return axis.ActualMaximum - axis.ActualMinimum;
    }
    /// <summary>
    /// The middle point of the <paramref name="axis"/>.
    /// </summary>
    /// <param name="axis">The axis to check.</param>
    /// <returns>The middle point of the <paramref name="axis"/>.</returns>
    public static double ActualMiddle(this Axis axis)
    {
      return axis.ActualMinimum + ActualRange(axis) / 2;
    }
    /// <summary>
    /// Returns the first visible horizontal <paramref name="axis"/> 
    /// </summary>
    /// <param name="axis">The collection of axis to get the first visible horizontal axis from.</param>
    /// <returns>The first visible horizontal <paramref name="axis"/> of possibly the <paramref name="axis"/> collection.</returns>
    public static Axis GetFirstVisibleHorizontal(this IEnumerable<Axis> axis)
    {
      // Returns null when no visible horizontal axis exists; callers must check.
      return axis.FirstOrDefault(val => val.IsAxisVisible && val.IsHorizontal());
    }
    /// <summary>
    /// Returns the first visible vertical <paramref name="axis"/> 
    /// </summary>
    /// <param name="axis">The collection of axis to get the first visible vertical axis from.</param>
    /// <returns>The first visible vertical <paramref name="axis"/> of possibly the <paramref name="axis"/> collection.</returns>
    public static Axis GetFirstVisibleVertical(this IEnumerable<Axis> axis)
    {
      return axis.FirstOrDefault(val => val.IsAxisVisible && !val.IsHorizontal());
    }
    /// <summary>
    /// Returns the first vertical <paramref name="axis"/> that is occupying the entire GUI. 
    /// </summary>
    /// <param name="axis">The collection of axis to get the axis covering the entire GUI from.</param>
    /// <returns>The vertical <paramref name="axis"/> occuping the entire GUI of possibly the <paramref name="axis"/> collection.</returns>
    public static Axis GetFirstVerticalFullScale(this IEnumerable<Axis> axis)
    {
      // Only an axis spanning the whole plot height, StartPosition 0 to EndPosition 1, qualifies,
      // so stacked or partial vertical axes are skipped.
      return axis.FirstOrDefault(val => val.IsVertical() && val.StartPosition == 0 && val.EndPosition == 1);
    }
    /// <summary>
    /// Get the value in the middle of <paramref name="min"/> and <paramref name="max"/>.  
    /// </summary>
    /// <param name="min">One end point.</param>
    /// <param name="max">The other end point.</param>
    /// <returns>The value exactly in the middle of both end points <paramref name="min"/> and <paramref name="max"/>.</returns>
    public static double GetCenter(double min, double max)
    {
      // For min 5 and max 7 this gives 6; adding first can overflow for values near
      // double.MaxValue, unlike DoubleHelper.GetCenter.
      double delta = (max + min) / 2;
      return delta;
    }
    /// <summary>
    /// Gets a value range that is exactly <paramref name="scale"/> between <see cref="Axis.ActualMinimum"/> and <see cref="Axis.ActualMaximum"/> of <paramref name="axis"/> exactly in the middle of possibly current range.
    /// For example, if the current range covers [5,7) and <paramref name="scale"/> is half, the returned range is [5.5, 6.5).
    /// </summary>
    /// <param name="axis">The axis to get the range from.</param>
    /// <param name="scale">The relative new range.</param>
    /// <returns>Tuple of <see cref="Axis.ActualMinimum"/> and <see cref="Axis.ActualMaximum"/>.</returns>
    public static (double, double) GetCenteredRange(this Axis axis, double scale = .5)
    {
      (double min, double max) = axis.GetViewRange();
      // Uses the actual visible range, so the result follows the current zoom rather than the
      // configured Minimum and Maximum.
      return DoubleHelper.GetCenteredRange(min, max, scale);
    }
    /// <summary>
    /// Gets a value range that is exactly <paramref name="scale"/> between <see cref="Axis.ActualMinimum"/> and <see cref="Axis.ActualMaximum"/> of <paramref name="axis"/> with the middle at <paramref name="center"/>.
    /// For example, if the current range covers [5,7], <paramref name="center"/> is 10 and <paramref name="scale"/> is half, the returned range is [9.5, 10.5).
    /// </summary>
    /// <param name="axis">The axis to get the range from.</param>
    /// <param name="center">The middle of the new range.</param>
    /// <param name="scale">The relative new range.</param>
    /// <returns>Tuple of <paramref name="center"/>-<paramref name="scale"/> and <paramref name="center"/>+<paramref name="scale"/> </returns>
    public static (double, double) GetCenteredRange(this Axis axis, double center, double scale)
    {
      (double min, double max) = axis.GetViewRange();
      // The width comes from the current view but the centre is free; for view [5,7], center 10
      // and scale 0.5, delta is 0.5, giving [9.5,10.5].
      double delta = (max - min) * scale / 2;
      min = center - delta;
      max = center + delta;
      return (min, max);
    }
    /// <summary>
    /// Provides the range defined by <paramref name="x"/> and <paramref name="y"/> with edges scaled by <paramref name="scale"/> such that the resulting range is centered with this range.
    /// This specialization for rectangles uses from <see cref="GetCenteredRectangle(Axis,Axis,double)"/>.
    /// </summary>
    /// <param name="x">Horizontal axis.</param>
    /// <param name="y">Vertical axis.</param>
    /// <param name="scale">The relative new range.</param>
    /// <returns>Tuple of <c>Item1</c> being the upper left and <c>Item2</c> being the lower right corners of the resulting range.</returns>
    public static (DataPoint, DataPoint) GetCenteredRectangle(Axis x, Axis y, double scale = .5)
    {
      (double xMin, double xMax) = x.GetCenteredRange(scale);
      (double yMin, double yMax) = y.GetCenteredRange(scale);
      return (new DataPoint(xMin, yMin), new DataPoint(xMax, yMax));
    }
    /// <summary>
    /// Zooms when such that actual middle of <paramref name="axis"/> incides with <paramref name="center"/>, where the new edges are [<paramref name="center"/>-<paramref name="rad"/>, <paramref name="center"/>+<paramref name="rad"/>].
    /// If these edges exceed the absolute edges of <paramref name="axis"/> instead the absolute edges are used.
    /// </summary>
    /// <param name="axis">The axis to pan.</param>
    /// <param name="center">The new middle of the visible range.</param>
    /// <param name="rad">The distance of each new edge from <paramref name="center"/>.</param>
    public static void PanTo(this Axis axis, double center, double rad)
    {
      double min = center - rad;
      // Each edge is clamped independently, so near an absolute limit the range becomes asymmetric
      // and no longer centred on center.
      if (min < axis.AbsoluteMinimum)
      {
        axis.Minimum = axis.AbsoluteMinimum;
      }
      else
        axis.Minimum = min;
      double max = center + rad;
      if (max > axis.AbsoluteMaximum)
        axis.Maximum = axis.AbsoluteMaximum;
      else
        axis.Maximum = max;
    }
    /// <summary>
    /// Returns the minimum and maximum of the visible range of a given <paramref name="axis"/>.
    /// </summary>
    /// <param name="axis">The axis to check.</param>
    /// <returns>Item1 being the minimum, Item2 the maximum of the visible range of the given <paramref name="axis"/>.</returns>
    public static (double, double) GetViewRange(this Axis axis)
    {
      return (axis.ActualMinimum, axis.ActualMaximum);
    }
    /// <summary>
    /// Writes the current state of <paramref name="axis"/> to the given <paramref name="wr"/>.
    /// </summary>
    /// <remarks>This is mainly for debugging purpose to follow and dertime errors upon and after calculation changes.</remarks>
    /// <param name="axis">The axis to investigate.</param>
    /// <param name="wr">The output.</param>
    public static void Report(this Axis axis, StreamWriter wr)
    {
      wr.WriteLine("[Axis:" + axis.GetType().Name+ "]");
      wr.WriteLine("Key:" + axis.Key);
      wr.WriteLine("Title:" + axis.Title);
      if (axis.IsXyAxis())
      {
        wr.Write("Coord:");
        wr.WriteLine(axis.IsHorizontal() ? "X" : "Y");
      }
    }
    /// <inheritdoc cref="Report(Axis, StreamWriter)"/>
    public static void ToReport(this LinearAxis axis, StreamWriter wr)
    {
      Report(axis, wr);
      wr.WriteLine($"Min:{axis.Minimum}, Max:{axis.Maximum}");      
    }
    /// <inheritdoc cref="Report(Axis, StreamWriter)"/>
    public static void ToReport(this DateTimeAxis axis, StreamWriter wr)
    { 
      // Writes the linear Minimum and Maximum first, then the same bounds again as dates at
      // millisecond resolution.
      ToReport((LinearAxis)axis, wr);
      wr.WriteLine($"Min:{DateTimeAxis.ToDateTime(axis.Minimum, TimeSpan.FromMilliseconds(1))}, Max:{DateTimeAxis.ToDateTime(axis.Maximum, TimeSpan.FromMilliseconds(1))}");
    }
    /// <inheritdoc cref="Report(Axis, StreamWriter)"/>
    public static void ToReport(this Axis axis, StreamWriter wr)
    {
      switch (axis)
      {
        // DateTimeAxis derives from LinearAxis, so its case must come before the LinearAxis case
        // or it would never be reached.
        case DateTimeAxis _:
          ((DateTimeAxis)axis).ToReport(wr);
          break;
        case LinearAxis _:
          ((LinearAxis)axis).ToReport(wr);
          break;
        default:
          axis.Report(wr);
          break;
      }
    }
    /// <summary>
    /// Shows or hides the grid of <paramref name="axis"/>'s.
    /// </summary>
    /// <param name="axis">The axis to show or hide the grid.</param>
    /// <param name="enable">
    ///  Flag if to show the grid.
    ///  Will set all grid configurations of <paramref name="axis"/> to reasonable defaults.
    /// </param>
    /// If this flag is not set the default grid configuration of <paramref name="axis"/> will be effective.
    public static void UpdateGrid(this Axis axis, bool enable)
    {
      if (enable)
      {
        // Style values come from the shared settings at call time, so later settings changes need
        // another call to take effect.
        axis.MajorGridlineColor = PlotGUISettings.Current.Grid.MajorGridlineColor.ToOxyColor();
        axis.MajorGridlineStyle = PlotGUISettings.Current.Grid.MajorGridlineStyle;
        axis.MajorGridlineThickness = PlotGUISettings.Current.Grid.MajorGridlineThickness;
      }
      else
      {
        // Line style None with thickness zero hides the gridlines; the color is only a
        // placeholder.
        axis.MajorGridlineColor = OxyColors.Black;
        axis.MajorGridlineStyle = OxyPlot.LineStyle.None;
        axis.MajorGridlineThickness = 0;
      }
    }
    /// <summary>
    /// Triggers the zoom on <paramref name="axis"/> such that the range between <paramref name="min"/> and <paramref name="max"/> is visible.
    /// </summary>
    /// <param name="axis">The axis to zoom on.</param>
    /// <param name="min">The lower value that should be visible on the <paramref name="axis"/>.</param>
    /// <param name="max">The higher value that should be visible on the <paramref name="axis"/>.</param>
    public static void SetMinMax(this Axis axis, double min, double max)
    {
      // Minimum is set before Maximum with no ordering check; a min greater than max is passed
      // through as is.
      axis.Minimum = min;
      axis.Maximum = max;
    }
    /// <inheritdoc cref="SetMinMax(Axis,double,double)"/>
    /// <param name="v">The pair of minimum (<c>Item1</c>) and maximum (<c>Item2</c>) value.</param>
    public static void SetMinMax(this Axis axis, (double, double) v)
    {
      axis.SetMinMax(v.Item1, v.Item2);
    }
    /// <summary>
    /// <inheritdoc cref="Zoom(Axis,double,double)" path="/summary"/>
    /// Except that if <c>v.Item1</c> equals <c>v.Item2</c> the zoom is done on the range from zero to twice the value so that we avoid a division by zero.
    /// </summary>
    /// <param name="axis">The axis to zoom on.</param>
    /// <param name="v">The pair of minimum (<c>Item1</c>) and maximum (<c>Item2</c>) value.</param>
    public static void Zoom(this Axis axis, (double, double) v)
    {
      // An empty range would give zero width; for v of (3,3) the zoom becomes [0,6]. A value of
      // zero still yields the empty range [0,0].
      if (v.Item1 == v.Item2)
      {
        axis.Zoom(0, 2 * v.Item2);
      }
      else
        axis.Zoom(v.Item1, v.Item2);
    }
    /// <summary>
    /// <inheritdoc cref="Zoom(Axis,double,double)" path="/summary"/>
    /// Except, zooms on a matched range using <see cref="DoubleHelper.GetMatchedRange(double,double,double)"/>.
    /// This also takes care to keep the <c>mod</c> times the <see cref="Axis.MinorStep"/> 
    /// distance apart for each tick on the axis form the above or below.
    /// </summary>
    /// <param name="axis">The axis to zoom on.</param>
    /// <param name="v">The pair of minimum (<c>Item1</c>) and maximum (<c>Item2</c>) value.</param>
    /// <param name="mod">Relative scale parameter.</param>
    public static void ZoomValue(this Axis axis, (double, double) v, double mod)
    {
      // The same degenerate case as Zoom; otherwise the range is widened by mod on each side, e.g.
      // (5,7) with mod 0.5 becomes [4,8].
      if (v.Item1 == v.Item2)
      {
        axis.Zoom(0, 2 * v.Item2);
      }
      else
        axis.Zoom(v.GetMatchedRange(mod));
    }
    /// <summary>
    /// <inheritdoc cref="Zoom(Axis,double,double)" path="/summary"/>
    /// Except, zooms on a matched range using <see cref="DoubleHelper.GetMatchedRange(double,double,double)"/>.
    /// This also takes care to keep the <c>mod</c> times the <see cref="Axis.MinorStep"/> 
    /// distance apart for each tick on the axis form the below.
    /// </summary>
    /// <param name="axis">The axis to zoom on.</param>
    /// <param name="v">The pair of minimum (<c>Item1</c>) and maximum (<c>Item2</c>) value.</param>
    /// <param name="mod">Relative scale parameter.</param>
    public static void ZoomTime(this Axis axis, (double, double) v, double mod)
    {
      if (v.Item1 == v.Item2)
      {
        // Despite its name this is two minor steps, so a single point is shown with a window four
        // minor steps wide around it.
        double half = 2 * axis.ActualMinorStep;
        axis.Zoom(v.Item2 - half, v.Item2 + half);
      }
      else
        axis.Zoom(v.GetMatchedRange(mod));
    }
  }
}
