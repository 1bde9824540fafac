using OxyPlot.Annotations;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing a method to reposition <see cref="RectangleAnnotation"/>'s.
  /// </summary>
  public static class RectangleAnnotationExtension
  {
    /// <summary>
    /// Reposition of <paramref name="rect"/> such that the x and y value are shifted to.
    /// Used to create shadow rectangles.
    /// </summary>
    /// <param name="rect">The rectangle annotation to reposition.</param>
    /// <param name="dx">The x position.</param>
    /// <param name="dy">The y position.</param>
    public static void Reposition(this RectangleAnnotation rect, double dx, double dy)
    {
      // NaN and infinities are excluded, so an unset edge is not shifted.
      if (double.IsFinite(rect.MinimumX))
      {
        (var min, var max) = DoubleHelper.MinMaxReposition(rect.MinimumX, rect.MaximumX, dx);
        rect.MinimumX = min;
        rect.MaximumX = max;
      }
      if (double.IsFinite(rect.MinimumY))
      {
        (var min, var max) = DoubleHelper.MinMaxReposition(rect.MinimumY, rect.MaximumY, dy);
        rect.MinimumY = min;
        rect.MaximumY = max;
      }
    }
  }
}
