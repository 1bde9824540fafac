using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.IO;
using System.Linq;
using System;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing extension methods for <see cref="OxyPlot.PlotModel"/> that are not provided by the library OxyPlot.
  /// </summary>
  public static class PlotModelExtensions
  {
    /// <summary>
    /// Calculates the middle of the default axis of <paramref name="model"/>,
    /// see <seealso cref="AxisExtensions.ActualMiddle(Axis)"/>.
    /// </summary>
    /// <param name="model">The plot model to get the middle from.</param>
    /// <returns>The middle in default axis, as returned by <seealso cref="AxisExtensions.ActualMiddle(Axis)"/>.</returns>
    /// <exception cref="NullReferenceException"></exception>
    public static DataPoint DefaultActualMiddle(this PlotModel model)
    {
      // Throws when either default axis is null, which can happen before the model has been
      // updated.
      return new DataPoint(model.DefaultXAxis.ActualMiddle(), model.DefaultYAxis.ActualMiddle());
    }
    /// <summary>
    /// Returns data point of the <paramref name="screenPoint"/> by converting it using the default axis of the <paramref name="model"/>.
    /// </summary>
    /// <param name="model">The model to convert <see cref="PlotModel"/> with their default axis.</param>
    /// <param name="screenPoint">The <see cref="ScreenPoint"/> to convert with the default axis of <paramref name="model"/>.</param>
    /// <returns>The data point corresponding to the <paramref name="screenPoint"/>.</returns>
    public static DataPoint DefaultDataPoint(this PlotModel model, ScreenPoint screenPoint)
    {
      // Uses only the default axes; points in a series on other axes convert with the wrong scale.
      return Axis.InverseTransform(screenPoint, model.DefaultXAxis, model.DefaultYAxis);
    }
    /// <summary>
    /// The synchronization root object that is used to synchronized access by <see cref="PlotView"/> and <see cref="PlotController"/> objects.
    /// </summary>
    public static object GetSyncRoot(this PlotModel model)
    {
      return model.SyncRoot;
    }
    /// <summary>
    /// Writes the current state of <paramref name="model"/> with their sub components to the given <paramref name="wr"/>.
    /// </summary>
    /// <remarks>This is mainly for debugging purpose to follow and detect errors upon and after calculation changes.</remarks>
    /// <param name="model">The axis to investigate.</param>
    /// <param name="wr">The output.</param>
    public static void ToReport(this PlotModel model, StreamWriter wr)
    {
      // Axes are written before series, so each report shows the ranges used by the series listed
      // after them.
      foreach (var a in model.Axes)
      {
        a.ToReport(wr);
      }
      foreach (var s in model.Series)
      {
        s.ToReport(wr);
      }
    }
    /// <summary>
    /// Gets the first horizontal axis in the enumeration.
    /// </summary>
    /// <param name="plotModel">Enumeration containing the horizontal <see cref="LinearAxis"/>.</param>
    /// <returns>The horizontal <paramref name="plotModel"/>'s first value.</returns>
    public static LinearAxis GetLinearXAxis(this PlotModel plotModel)
    {
      // Returns null when no horizontal LinearAxis exists; DateTimeAxis also matches because it
      // derives from LinearAxis.
      return
        plotModel.Axes.Where(ax => ax is LinearAxis).Cast<LinearAxis>().FirstOrDefault(ax =>
        {
          return ax.IsHorizontal();
        });
    }
    /// <summary>
    /// Gets the first vertical axis in the enumeration.
    /// </summary>
    /// <param name="plotModel">Enumeration containing the vertical <see cref="LinearAxis"/>.</param>
    /// <returns>The vertical <paramref name="plotModel"/>'s first value.</returns>
    public static LinearAxis GetLinearYAxis(this PlotModel plotModel)
    {
      return
        plotModel.Axes.Where(ax => ax is LinearAxis).Cast<LinearAxis>().FirstOrDefault(ax =>
        {
          return ax.IsVertical();
        });
    }
  }
}
