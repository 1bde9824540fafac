using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.IO;
using System.Linq;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Methods that cannot reside in the Interfaces.
  /// </summary>
  public static class ItemsSourceExtension
  {
    /// <inheritdoc cref="EventViewModelHelpers.ToReport(EventDataSource, StreamWriter)"/>
    public static void ToReport(this IDataPointProviderCollection dataPointProvider, StreamWriter wr)
    {
      switch(dataPointProvider)
      {
        case EventDataSource event_data_source:
          event_data_source.ToReport(wr);
          break;
        case ITimeDataSource itp:
          itp.ToReport(wr);
          break;
        default:
          // Only event and time sources are reportable; any other provider throws.
          throw new Exception("Unsupported IDataPointProviderCollection");
      }
    }
    /// <summary>
    /// Gets the range of possible y values.
    /// </summary>
    /// <param name="source">The source to enumerate to obtain the value range from.</param>
    /// <returns>Tuple of minimum (Item1) and maximum (Item2) y value.</returns>
    public static (double,double) GetMinMaxY(this ITimeDataSource source)
    {
      // Starting at the infinities means an empty source returns (+∞, −∞), with min greater than
      // max.
      double min = double.PositiveInfinity;
      double max = double.NegativeInfinity;        
      foreach (var item in source)
      {
        if (item.Value < min)
          min = item.Value;
        if (item.Value > max)
          max = item.Value;
      }
      return (min, max);
    }
  }
}
