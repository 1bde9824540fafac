using OxyPlot;
using OxyPlot.Series;

namespace DRAVANOR.MobileSens.SerialIf.GUI.settings
{
    /// <summary>
    /// Per-axis colours of the acceleration series, applied after the shared line settings of
    /// <see cref="DRAVANOR.Plot.GUI.settings.LineSeriesSettingsExtensions"/>.
    /// </summary>
    public static class AccSeriesSettingsExtensions
    {
        public static readonly OxyColor AccXColor = OxyColors.Red;
        public static readonly OxyColor AccYColor = OxyColors.Green;
        public static readonly OxyColor AccZColor = OxyColors.Blue;

        public static void ConfigureAccXSeries(this LineSeries series) => series.Color = AccXColor;

        public static void ConfigureAccYSeries(this LineSeries series) => series.Color = AccYColor;

        public static void ConfigureAccZSeries(this LineSeries series) => series.Color = AccZColor;
    }
}
