/*
 * Converts raw log values into doubles for plotting. Integer values are read at the width and
 * signedness their header declares and then scaled by the header's Mul/Div ratio. Timestamps go
 * from a Y2K-based timestamp to the double that OxyPlot's DateTime axis uses.
 */
using System;
using OxyPlot.Axes;
using DRAVANOR;
using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.GUI;

namespace MobileSensIf.gui
{
    public static class LogHelpers
    {
        public static double ToDouble(this ILogValue value, LogHeaderInt intHeader)
        {
            long valInt;
            // Each cast narrows the value to the declared width, so the sign bit of that width
            // counts; for example, 255 read as a 1-byte signed value becomes -1. Sizes other than
            // 1, 2, 4 or 8 throw ArgumentException.
            if (intHeader.Signed)
            {
                switch (intHeader.Size)
                {
                    case 1:
                        valInt = (sbyte)value.Value;
                        break;
                    case 2:
                        valInt = (short)value.Value;
                        break;
                    case 4:
                        valInt = (int)value.Value;
                        break;
                    case 8:
                        valInt = (long)value.Value;
                        break;
                    default:
                        throw new ArgumentException("Invalid Int Header");
                }
            }
            else
            {
                switch (intHeader.Size)
                {
                    case 1:
                        valInt = (byte)value.Value;
                        break;
                    case 2:
                        valInt = (ushort)value.Value;
                        break;
                    case 4:
                        valInt = (uint)value.Value;
                        break;
                    case 8:
                        // Only values above long.MaxValue wrap.
                        valInt = (long)(ulong)value.Value;
                        break;
                    default:
                        throw new ArgumentException("Invalid Int Header");
                }
            }

            // Both factors are converted to double before dividing, so no integer division
            // truncates; for example, raw 250 with Mul 1 and Div 10 gives 25.0.
            return (double)valInt * (double)intHeader.IntConfig.Mul / intHeader.IntConfig.Div;
        }

        public static double ToDouble(this ILogValue value, LogHeaderTimestamp tsHeader)
        {
            // The raw value is narrowed to uint before conversion, so only its low 32 bits matter.
            return DateTimeAxis.ToDouble(Y2KTimeTools.FromY2KTimestamp((uint)value.Value));
        }
    }
}
