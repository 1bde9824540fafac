using OxyPlot;
using OxyPlot.Axes;
using System.Collections.Generic;
using System.IO;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Helper methods for <see cref="DataPoint"/>.
  /// </summary>
  public static class DataPointExtensions
  {
    /// <summary>
    /// Aligns <paramref name="dataPoint"/>'s x and y component with <paramref name="x"/> and <paramref name="y"/> respectively.
    /// Resultion is important, we chose the minor axis step size, to also include minor lines.
    /// WIthout this method, we may aquire doubled rectangle anmotations.
    /// </summary>
    /// <param name="x">x value.</param>
    /// <param name="y">y value.</param>
    /// <returns>New data point with components truncated to the alignment.</returns>
    public static DataPoint Align(this DataPoint dataPoint, double x, double y)
    {
      // Each component is truncated toward zero onto its own grid step, so nearby points collapse
      // onto the same grid value.
      return new DataPoint(dataPoint.X.Align(x), dataPoint.Y.Align(y));
    }
    /// <summary>
    /// <inheritdoc cref="Align(DataPoint,double,double)" path="/summary"/>
    /// </summary>
    /// <param name="x">Base of alignment.</param>
    /// <param name="y">Base of alighnment.</param>
    public static DataPoint Align(this DataPoint dataPoint, Axis x, Axis y)
    {
      // MinimumMinorStep is the alignment base; if it is zero, the division gives NaN or infinity.
      return dataPoint.Align(x.MinimumMinorStep, y.MinimumMinorStep);
    }
    /// <summary>
    /// Writes the <paramref name="dp"/> to <paramref name="wr"/> in simple three digit manner.
    /// Used for debugging and mistake investigation.
    /// </summary>
    public static void ToReport(this DataPoint dp, StreamWriter wr)
    {
      // Three decimals keep the output short but hide differences smaller than 0.001.
      wr.Write($"({dp.X:F3}:{dp.Y:F3})");
    }
    /// <summary>
    /// Writes each of the <paramref name="points"/> to <paramref name="wr"/>, one per line.
    /// </summary>
    public static void ToReport(this IEnumerable<DataPoint> points, StreamWriter wr)
    {
      foreach (DataPoint dp in points)
      {
        dp.ToReport(wr);
        wr.WriteLine();
      }
    }
  }
}
