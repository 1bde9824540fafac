/*
 * Converts between Renderer values and their names, "Skia" and "Canvas". Any other value or string
 * throws ArgumentException, so the two methods round-trip.
 */
using PlotModel = OxyPlot.PlotModel;

namespace DRAVANOR.Plot.GUI
{
    public static class RendererHelper
    {
        /// <summary>
        /// Called as RendererHelper.ToString(value); instance syntax on the enum resolves to the
        /// enum's own ToString.
        /// </summary>
        public static string ToString(this Renderer renderer)
        {
            return renderer switch
            {
                Renderer.Skia => "Skia",
                Renderer.Canvas => "Canvas",
                _ => throw new System.ArgumentException("Invalid Renderer"),
            };
        }

        public static Renderer ToRenderer(this string renderer)
        {
            // Matching is exact and case-sensitive, so "skia" throws.
            return renderer switch
            {
                "Skia" => Renderer.Skia,
                "Canvas" => Renderer.Canvas,
                _ => throw new System.ArgumentException("Invalid Renderer")
            };
        }
    }
}
