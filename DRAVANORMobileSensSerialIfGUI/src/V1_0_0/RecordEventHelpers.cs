/*
 * Maps a maximum trigger value to one of three colour bands, given as a colour or as a brush.
 */
using OxyPlot;
using System.Windows.Media;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.oxy;

namespace DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0
{
    public static class RecordEventHelpers
    {
        public static readonly EventColorRange[] RecordColors = new EventColorRange[]{
        new EventColorRange("Low",100.0,Colors.Green),
        new EventColorRange("Average",180.0,Colors.Orange),
        new EventColorRange("High",200.0,Colors.Red),
        };

        public static SolidColorBrush GetBrush(ushort val)
        {
            return GetColor(val).ToSolidColorBrush();
        }

        public static Color GetColor(ushort val)
        {
            return GetEventColorRange(val).Color;
        }

        public static EventColorRange GetEventColorRange(ushort val)
        {
            // Values below 100 are Low (green), 100 to 179 are Average (orange), and 180 upward is
            // High (red); for example, 150 gives orange. The third band's bound of 200 is not
            // consulted here.
            if (val < RecordColors[0].Upper) return RecordColors[0];
            if (val < RecordColors[1].Upper) return RecordColors[1];
            return RecordColors[2];
        }
    }
}
