// Stand-in for the OxyPlot WPF renderer (OxyPlot.Wpf.ConverterExtensions): colour conversion between
// OxyPlot and WPF.
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    public static class ConverterExtensions
    {
        public static Color ToColor(this OxyColor c) => Color.FromArgb(c.A, c.R, c.G, c.B);

        public static OxyColor ToOxyColor(this Color color) => OxyColor.FromArgb(color.A, color.R, color.G, color.B);
    }
}
