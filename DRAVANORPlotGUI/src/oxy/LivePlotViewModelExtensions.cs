using OxyPlot;
using OxyPlot.Axes;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Class providing methods to align <see cref="DataPoint"/>'s to x and y axes.
  /// </summary>
  public static class LivePlotViewModelExtensions
  {
    /// <summary>
    /// Aligns the <paramref name="dp"/> to the corresponding <paramref name="Y"/> and the designated x axis of the <paramref name="vm"/>.
    /// </summary>
    /// <param name="vm">Contains x axis to align with <paramref name="dp"/>.</param>
    /// <param name="Y">y axis to align with <paramref name="dp"/>.</param>
    /// <param name="dp">The data point to align.</param>
    /// <returns>A new <see cref="DataPoint"/> with truncated x and y value.</returns>
    public static DataPoint Align(this LivePlotViewModel vm, Axis Y, DataPoint dp)
    {
      // Aligns to the view model's time axis step on x and to Y's minor step on y.
      return dp.Align(vm.xAxisTime, Y);
    }
  }
}
