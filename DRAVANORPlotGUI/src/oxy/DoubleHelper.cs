using System;
using System.Linq;
using LineSeries = OxyPlot.Series.LineSeries;
using System.Collections.Generic;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Static class providing helper methods for doubles.
  /// </summary>
  public static class DoubleHelper
  {
    /// <summary>
    /// Gets a value exactly in the middle of <paramref name="min"/> and <paramref name="max"/>.
    /// </summary>
    /// <param name="min">One end point.</param>
    /// <param name="max">The other end point.</param>
    /// <returns>The value <paramref name="min"/>+(<paramref name="max"/>-<paramref name="min"/>)/2.</returns>
    public static double GetCenter(double min, double max)
    {
      // Subtracting before adding avoids overflow in max + min; for 5 and 7 this gives 1 + 5 = 6.
      double delta = (max - min) / 2;
      delta += min;
      return delta;
    }
    /// <summary>
    /// Gets a value range that is exactly <paramref name="scale"/> between <paramref name="min"/> and <paramref name="max"/> exactly in the middle of possibly current range.
    /// For example, if the current range covers [5,7) and <paramref name="scale"/> is half, the returned range is [5.5, 6.5).
    /// </summary>
    /// <param name="min">One end point.</param>
    /// <param name="max">The other end point.</param>
    /// <param name="scale">The relative new range.</param>
    /// <returns>Tuple of the new minimum and maximum.</returns>
    public static (double, double) GetCenteredRange(double min, double max, double scale = .5)
    {
      double full = (max - min) / 2;
      double delta = full * scale;
      // For [5,7] and scale 0.5: full 1, delta 0.5, center 6, giving [5.5,6.5].
      double center =  min + full;
      return (center - delta, center + delta);
    }
    /// <inheritdoc cref="GetCenteredRange(double,double,double)"/>
    public static (double, double) GetCenteredRange(this (double, double) v, double scale = .5)
    {
      return GetCenteredRange(v.Item1, v.Item2, scale);
    }
    /// <summary>
    /// Gets a value range larger than <paramref name="min"/> and <paramref name="max"/> by <paramref name="scale"/>.
    /// For example, if the current range covers [5,7) and <paramref name="scale"/> is half, the returned range is [5-2*.5, 7+2*.5).
    /// </summary>
    /// <param name="min">One end point.</param>
    /// <param name="max">The other end point.</param>
    /// <param name="scale">The relative values that the resulting range extends above the current range.</param>
    /// <returns>
    /// A value range larger than <paramref name="min"/> and <paramref name="max"/> by <paramref name="scale"/>.
    /// </returns>
    public static (double, double) GetMatchedRange(double min, double max, double scale = .5)
    {
      double diff = max - min;
      // The margin is proportional to the width; for (5,7) and scale 0.5 the result is (4,8).
      diff *= scale;
      return (min - diff, max + diff);
    }
    /// <inheritdoc cref="GetMatchedRange(double,double,double)"/>
    public static (double, double) GetMatchedRange(this (double, double) v, double scale = .5)
    {
      return GetMatchedRange(v.Item1, v.Item2, scale);
    }
    /// <summary>   
    /// Reposition of the range between <paramref name="min"/> and <paramref name="max"/> to
    /// the new range between <paramref name="min"/>+<paramref name="d"/> and <paramref name="max"/>+<paramref name="d"/>.
    /// </summary>
    /// <param name="min">The minimum.</param>
    /// <param name="max">The maximum.</param>
    /// <param name="d">The difference to add to minimum and maximum.</param>
    /// <returns>
    /// Tuple over the new value range between <paramref name="min"/>+<paramref name="d"/> and <paramref name="max"/>+<paramref name="d"/>.
    /// </returns>
    public static (double, double) MinMaxReposition(double min, double max, double d)
    {
      return (min + d, max + d);
    }
    /// <summary>
    /// Returns an ordered double minimum a and maximum b, such that a is smaller than b.
    /// </summary>
    /// <param name="a">The first value.</param>
    /// <param name="b">The second value.</param>
    /// <returns>Tuple containing ordered value of <paramref name="a"/> and <paramref name="b"/>.</returns>
    public static (double, double) GetRange(double a, double b)
    {
      double min = Math.Min(a, b);
      double max = Math.Max(a, b);
      return (min, max);
    }
    /// <summary>
    /// Calculates the arithmetic mean value.
    /// </summary>
    /// <param name="vals">The value queue.</param>
    /// <returns>The sum of all values in <paramref name="vals"/> divided by their count.</returns>
    public static double CalcAMV(this IEnumerable<double> vals)
    {
      // An empty sequence gives 0 divided by 0, which is NaN; the sequence is enumerated twice.
      return vals.Sum() / vals.Count();
    }
  }
}
