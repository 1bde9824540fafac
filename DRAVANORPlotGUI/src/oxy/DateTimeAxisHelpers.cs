using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing helper values for <see cref="DateTimeAxis"/>.
  /// Also provides constants to speed up calculations of general <see cref="DateTimeAxis"/> usage, as calculating them on multiple
  /// occations slows down substantially. The rather long calculation chain led to issues with precsision, although they are mathematically evident.
  /// Therefore we outsourced to constants to avoid the chain calculations.
  /// </summary>
  public static class DateTimeAxisHelpers
  {
    
    /// <summary>
    /// The <see cref="OxyPlot.Axes.DateTimeAxis"/> measures X-axis entries in day related deltas.
    /// This is one minute expressed in days.
    /// </summary>
    public static readonly double MinuteDays = (new TimeSpan(0, 1, 0)).TotalDays;
  }
}
