using OxyPlot.Axes;
using System;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// An enhanced <seealso cref="DateTimeAxis"/> holding additionally a
  /// time instance that serves as offset of the represented time.
  /// </summary>
  public class DateTimeOffsetAxis : DateTimeAxis
  {
    /// <summary>
    /// The time instance serving as offset of the represented time.
    /// </summary>
    public DateTime DateTimeOffset { get; set; }
  }
}
