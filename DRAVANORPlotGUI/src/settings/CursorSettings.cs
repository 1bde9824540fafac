using OxyPlot;
using OxyPlot.Annotations;
using System.Reflection;

namespace DRAVANOR.Plot.GUI.settings
{
    /// <summary>
    /// Cursor style used to visualize hover, clicks and intersections.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class CursorSettings
    {
        /// <summary>
        /// Line style for cursor
        /// </summary>
        public LineStyle? LineStyle { get; set; }

        /// <summary>
        /// Color for cursor
        /// </summary>
        public ColorRGB? Color { get; set; }

        /// <summary>
        /// Text placement for the cursor
        /// </summary>
        public AnnotationTextOrientation? TextOrientation { get; set; }

        /// <summary>
        /// Set cursor text position
        /// A side note: If more texts were to be added to individual cursors
        /// they have to be placed in respective settings e.g. the TimeCursor or ErrorCursor.
        /// </summary>
        public double? TextLinePosition { get; set; }

        /// <summary>
        /// Cursor thickness
        /// </summary>
        public double? StrokeThickness { get; set; }

        /// <summary>
        /// Horizontal alignment for the cursor text
        /// </summary>
        public HorizontalAlignment? TextHorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical alignment for the cursor text
        /// </summary>
        public VerticalAlignment? TextVerticalAlignment { get; set; }

        /// <summary>
        /// This value is in degree and will overwrite the set <see cref="TextOrientation"/> if set.
        /// A side note: Will have to be separate for individual cursors if one wants that instead.
        /// </summary>
        public double? TextRotation { get; set; }
    }

    /// <summary>
    /// Applies cursor styling to line annotations; settings left null keep the annotation's current
    /// values.
    /// </summary>
    public static class CursorSettingsHelper
    {
        /// <summary>
        /// Configure a <see cref="LineAnnotation"/> cursor with the settings from
        /// <see cref="PlotGUISettings.Cursor"/>
        /// </summary>
        /// <param name="line"></param>
        public static void ConfigureCursor(this LineAnnotation line)
        {
            // Reads PlotGUISettings.Current at call time, so cursors configured before a reload
            // keep the old style.
            ConfigureCursor(line, PlotGUISettings.Current.Cursor);
        }

        /// <summary>
        /// Configure a <see cref="LineAnnotation"/> cursor with the given <paramref name="settings"/>
        /// </summary>
        /// <param name="line"></param>
        /// <param name="settings"></param>
        public static void ConfigureCursor(this LineAnnotation line, CursorSettings settings)
        {
            if (settings.LineStyle is { } lineStyle)
            {
                line.LineStyle = lineStyle;
            }

            if (settings.Color is { } color)
            {
                line.Color = color.ToOxyColor();
            }

            if (settings.TextOrientation is { } textOrientation)
            {
                line.TextOrientation = textOrientation;
            }

            if (settings.TextLinePosition is { } textLinePosition)
            {
                line.TextLinePosition = textLinePosition;
            }

            if (settings.StrokeThickness is { } strokeThickness)
            {
                line.StrokeThickness = strokeThickness;
            }

            if (settings.TextHorizontalAlignment is { } textHorizontalAlignment)
            {
                line.TextHorizontalAlignment = textHorizontalAlignment;
            }

            if (settings.TextVerticalAlignment is { } textVerticalAlignment)
            {
                line.TextVerticalAlignment = textVerticalAlignment;
            }

            // Applied last; a non-null rotation takes the place of TextOrientation.
            if (settings.TextRotation is { } textRotation)
            {
                line.TextRotation = textRotation;
            }
        }
    }
}
