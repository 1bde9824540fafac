using System.Collections.Generic;
using OxyPlot.Series;
using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Plot element.
    /// </summary>
    public interface IPlotElement
    {
        /// <summary>
        /// Series associated with this plot element.
        /// </summary>
        public IEnumerable<Series> Series { get; }

        /// <summary>
        /// Method is called when settings were updated.
        /// </summary>
        public void SettingsUpdated()
        {
        }

        /// <summary>
        /// Adds <see cref="Series"/> to <paramref name="plotVM"/>.
        /// </summary>
        /// <param name="plotVM">Destination main plot.</param>
        public void Add(TimePlotViewModel plotVM);

        /// <summary>
        /// Removes <see cref="Series"/> from <paramref name="plotVM"/>.
        /// </summary>
        /// <param name="plotVM">Destination main plot.</param>
        public void Remove(TimePlotViewModel plotVM);

        /// <summary>
        /// Clears all data sources which are associated with this element.
        /// </summary>
        /// <param name="plotVM">Destination main plot.</param>
        public void Clear(TimePlotViewModel plotVM);
    }
}
