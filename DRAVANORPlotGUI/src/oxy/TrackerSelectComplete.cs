using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Delegate for tracker selection completion events.
    /// </summary>
    /// <param name="result">The result of the tracker hit test.</param>
    public delegate void TrackerSelectComplete(TrackerHitResult result);
}
