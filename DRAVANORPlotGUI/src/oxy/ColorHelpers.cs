/*
 * Holds a fixed, ordered palette of eight opaque OxyPlot colors built from RGB bytes, so each has
 * full alpha.
 */
using OxyPlot;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Static only, so the one palette array is shared across the whole process.
    /// </summary>
    public static class ColorHelpers
    {
        /// <summary>
        /// Default color list
        /// </summary>
        public static readonly OxyColor[] DefaultColors = new[]
        {
            OxyColor.FromRgb(114, 114, 114),
            OxyColor.FromRgb(241, 89, 95),
            OxyColor.FromRgb(121, 195, 106),
            OxyColor.FromRgb(89, 154, 211),
            OxyColor.FromRgb(249, 166, 90),
            OxyColor.FromRgb(158, 102, 171),
            OxyColor.FromRgb(205, 112, 88),
            OxyColor.FromRgb(215, 127, 179),
        };
    }
}
