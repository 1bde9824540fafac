using OxyPlot;
using System.Windows.Media;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Methods for handling color components.
  /// </summary>
  public static class ColorExtensions
  {
    /// <summary>
    /// Converts an <paramref name="color"/> into a <see cref="SolidColorBrush"/>.
    /// </summary>
    /// <param name="color">The color to convert.</param>
    /// <returns>A new <see cref="SolidColorBrush"/> having the color of the <paramref name="color"/>.</returns>
    public static SolidColorBrush ToSolidColorBrush(this OxyColor color)
    {
      // Converts through the OxyPlot WPF color, keeping alpha, then wraps it in a new brush each
      // call.
      return OxyPlot.Wpf.ConverterExtensions.ToColor(color).ToSolidColorBrush();
    }
    /// <inheritdoc cref="ToSolidColorBrush(OxyColor)"/>
    public static SolidColorBrush ToSolidColorBrush(this Color color)
    {
      // A new brush is created per call, so brushes are not shared between callers.
      return new SolidColorBrush(color);
    }
  }
}
