using System;
using LineSeries = OxyPlot.Series.LineSeries;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing helper methods to improve calculations using plot's <see cref="double"/> values.
  /// </summary>
  public static class PlotValueExtensions
  {
    /// <summary>
    /// Aligns the truncated <paramref name="val"/> with the <paramref name="align"/> offsets.
    /// For example <c>5123.align(100)</c> returns 5100, and <c>1.23.align(.01)</c> returns 1.23.
    /// </summary>
    /// <param name="val">The value to truncate.</param>
    /// <param name="align">The alignment to truncate to.</param>
    /// <returns><paramref name="val"/> truncated to the next smallest <paramref name="align"/> value.</returns>
    public static double Align(this double val, double align)
    {
      // Truncation moves toward zero, so negatives go up: -5123 with align 100 gives -5100.
      return Math.Truncate(val / align) * align;
    }
  }
}
