using OxyPlot;
using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing extension methods for <see cref="OxyRect"/> that are not provided by the library OxyPlot.
  /// </summary>
  public static class OxyRectHelpers
  {
    /// <summary>
    /// Border binding effect on <paramref name="point"/> to be not allowed leaving <paramref name="rect"/>.
    /// Useful for <see cref="RectangleAnnotation"/>'s.
    /// </summary>
    /// <param name="rect">The rectangle to box in.</param>
    /// <param name="point">The point to stay in rectangle.</param>
    /// <returns>The point with changed components such that it does not leave the rectangle.</returns>
    public static ScreenPoint Box(this OxyRect rect, ScreenPoint point)
    {
      (var x, var y) = rect.Box(point.X, point.Y);
      return new ScreenPoint(x, y);
    }
    /// <summary>
    /// Border binding effect on <paramref name="x"/> and <paramref name="y"/> to be not allowed leaving <paramref name="rect"/>.
    /// Useful for <see cref="RectangleAnnotation"/>'s.
    /// </summary>
    /// <param name="rect">The rectangle to box in.</param>
    /// <param name="x">x value to be allowed to stay in rectangle.</param>
    /// <param name="y">y value to be allowed to stay in rectangle.</param>
    /// <returns>Tuple of the x and y value kept within the rectangle.</returns>
    public static (double, double) Box(this OxyRect rect, double x, double y)
    {
      // Screen Y grows downward, so Bottom is the upper clamp bound and Top the lower one.
      if (x >= rect.Right)
      {
        x = rect.Right;
      }
      else if (x <= rect.Left)
      {
        x = rect.Left;
      }
      // Clamping is inclusive; a point exactly on an edge is set to that edge value.
      if (y >= rect.Bottom)
      {
        y = rect.Bottom;
      }
      else if (y <= rect.Top)
      {
        y = rect.Top;
      }
      return (x, y);
    }
  }
}
