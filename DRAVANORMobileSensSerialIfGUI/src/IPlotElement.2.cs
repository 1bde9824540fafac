/*
 * Contract for a plot element that can be added to, cleared from or removed from a
 * TimePlotViewModel, and that exposes its OxyPlot series.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using OxyPlot.Series;

using DRAVANOR.Plot.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public interface IPlotElement
    {
        void Add(TimePlotViewModel plotVM);

        void Clear(TimePlotViewModel plotVM);

        void Remove(TimePlotViewModel plotVM);

        IEnumerable<Series> Series { get; }

        void SettingsUpdated();
    }
}
