using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System.Linq;
using System.Runtime.CompilerServices;
using LineSeries = OxyPlot.Series.LineSeries;
using Series = OxyPlot.Series.Series;

namespace DRAVANOR.Plot.GUI.settings
{
    /// <summary>
    /// Applies PlotGUISettings to OxyPlot series; only line and scatter series are handled.
    /// </summary>
    public static class LineSeriesSettingsExtensions
    {
        /// <summary>
        /// Try to configure the given <paramref name="series"/> from <see cref="OxyPlot.Series.Series"/>
        /// </summary>
        /// <param name="series"></param>
        public static void Configure(this Series series)
        {
            switch (series)
            {
                case LineSeries lineSeries:
                    lineSeries.Configure();
                    break;
                case ScatterSeries scatterSeries:
                    scatterSeries.Configure();
                    break;
                default:
                    // Other series types are left unchanged.
                    break;
            }
        }

        /// <summary>
        /// Configure a <see cref="ScatterSeries"/> with the settings from <see cref="PlotGUISettings.ScatterSeries"/>
        /// </summary>
        /// <param name="series"></param>
        public static void Configure(this ScatterSeries series)
        {
            // When no scatter settings are present, the series is left as it is.
            if (PlotGUISettings.Current.ScatterSeries is not { } settings)
            {
                return;
            }
            series.Configure(settings);
        }

        /// <summary>
        /// Configure a <see cref="LineSeries"/> with the settings from <see cref="PlotGUISettings.LineSeries"/>
        /// </summary>
        /// <param name="series"></param>
        public static void Configure(this LineSeries series)
        {
            // When no line settings are present, the series is left as it is.
            if (PlotGUISettings.Current.LineSeries is not { } settings)
            {
                return;
            }
            series.Configure(settings);
        }

        /// <summary>
        /// Configure the given <see cref="LineSeries"/> with the
        /// <paramref name="settings"/>
        /// </summary>
        /// <param name="series"></param>
        /// <param name="settings"></param>
        public static void Configure(this LineSeries series, LineSeriesSettings settings)
        {
            if (settings.LineStyle is { } lineStyle)
            {
                series.LineStyle = lineStyle;
            }

            if (settings.StrokeThickness is { } strokeThickness)
            {
                series.StrokeThickness = strokeThickness;
            }
        }

        /// <summary>
        /// Configure the given <see cref="ScatterSeries"/> with the settings
        /// from <see cref="ScatterSeriesSettings.MarkerSettings"/>.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="settings"></param>
        public static void Configure(this ScatterSeries series, ScatterSeriesSettings settings)
        {
            series.ConfigureMarkers(settings.MarkerSettings);
        }

        /// <summary>
        /// Configure the given <see cref="LineSeries"/> <see cref="PlotGUISettings.Marker"/>.
        /// </summary>
        /// <param name="series"></param>
        public static void ConfigureMarkers(this LineSeries series)
        {
            var markerSettings = PlotGUISettings.Current.Marker;
            series.ConfigureMarkers(markerSettings);
        }

        /// <summary>
        /// Configure the given <see cref="LineSeries"/> with the
        /// <paramref name="markerSettings"/>
        /// </summary>
        /// <param name="series"></param>
        /// <param name="markerSettings"></param>
        public static void ConfigureMarkers(this LineSeries series, MarkerSettings markerSettings)
        {
            // Unlike line style, unset marker values reset to fallbacks: automatic colours,
            // resolution 0, size 5, thickness 1.
            series.MarkerFill = markerSettings.Fill?.ToOxyColor() ?? OxyColors.Automatic;
            series.MarkerStroke = markerSettings.Stroke?.ToOxyColor() ?? OxyColors.Automatic;
            series.MarkerResolution = markerSettings.Resolution ?? 0;
            series.MarkerSize = markerSettings.Size ?? 5;
            series.MarkerStrokeThickness = markerSettings.StrokeThickness ?? 1;

            // Markers start hidden; EnableMarkers restores the type, so the configured type is
            // applied only when markers are turned on.
            DisableMarkers(series);
        }

        /// <summary>
        /// Configure the given <see cref="ScatterSeries"/> with the
        /// <see cref="PlotGUISettings.ScatterSeries"/>
        /// </summary>
        /// <param name="series"></param>
        public static void ConfigureMarkers(this ScatterSeries series)
        {
            if (PlotGUISettings.Current.ScatterSeries is not { } settings)
            {
                return;
            }
            series.ConfigureMarkers(settings.MarkerSettings);
        }

        /// <summary>
        /// Configure the given <see cref="ScatterSeries"/> with the
        /// <paramref name="markerSettings"/>
        /// </summary>
        /// <param name="series"></param>
        /// <param name="markerSettings"></param>
        public static void ConfigureMarkers(this ScatterSeries series, MarkerSettings markerSettings)
        {
            series.MarkerFill = markerSettings.Fill?.ToOxyColor() ?? OxyColors.Automatic;
            series.MarkerStroke = markerSettings.Stroke?.ToOxyColor() ?? OxyColors.Automatic;
            series.MarkerSize = markerSettings.Size ?? 5;
            series.MarkerStrokeThickness = markerSettings.StrokeThickness ?? 1;
            // Scatter series always show markers and fall back to squares when no type is set.
            series.MarkerType = markerSettings.Type ?? MarkerType.Square;
        }

        /// <summary>
        /// Disable marker e.g. set <see cref="MarkerType"/> to <see cref="MarkerType.None"/>
        /// </summary>
        /// <param name="series"></param>
        public static void DisableMarkers(this LineSeries series)
        {
            series.MarkerType = MarkerType.None;
        }

        /// <summary>
        /// Reset marker to <see cref="PlotGUISettings.Marker"/>
        /// </summary>
        /// <param name="series"></param>
        public static void EnableMarkers(this LineSeries series)
        {
            var markerSettings = PlotGUISettings.Current.Marker;
            series.EnableMarkers(markerSettings);
        }

        /// <summary>
        /// Update the given series to use the markerSettings
        /// </summary>
        /// <param name="series"></param>
        /// <param name="markerSettings"></param>
        public static void EnableMarkers(this LineSeries series, MarkerSettings markerSettings)
        {
            // Fallback to squares when no type is configured.
            series.MarkerType = markerSettings.Type ?? MarkerType.Square;
        }
    }
}
