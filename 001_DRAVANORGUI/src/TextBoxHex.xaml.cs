using System;
using System.Globalization;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    public class HexEditValidation : ValidationRule
    {
        private readonly TextBoxHex _TextBoxHex;

        public HexEditValidation(TextBoxHex oTextBoxHex) => _TextBoxHex = oTextBoxHex;

        public override ValidationResult Validate(object oValue, CultureInfo oCultureInfo)
        {
            ulong result;
            // A null or empty input fails TryParse and yields the "not a valid hex number" result.
            if (!ulong.TryParse((string)oValue,
                                NumberStyles.HexNumber,
                                oCultureInfo,
                                out result))
            {
                return new ValidationResult(false, "Die Eingabe ist keine gültige Hexadezimalzahl.");
            }

            // The width limit is an all-ones mask for BitCount bits. A BitCount of 12 gives 0xFFF.
            ulong dMaxValue = (ulong)Math.Pow(2, _TextBoxHex.BitCount) - 1;
            // Any set bit above the mask means the value does not fit the width. This error names
            // the mask, not MaxValue.
            if ((result & ~dMaxValue) != 0)
            {
                string strMessage = string.Format("Der angegebene Wert passt nicht in den zur Verfügung stehende Speicherbereich ({0}).", "0x" + dMaxValue.ToString("X"));
                return new ValidationResult(false, strMessage);
            }
            else if (dMaxValue > _TextBoxHex.MaxValue)
                dMaxValue = _TextBoxHex.MaxValue;
            if (result > dMaxValue)
            {
                string strMessage = string.Format("Der angegebene Wert ist größer als der Maximalwert ({0}).", "0x" + dMaxValue.ToString("X"));
                return new ValidationResult(false, strMessage);
            }
            else if (result < _TextBoxHex.MinValue)
            {
                string strMessage = string.Format("Der angegebene Wert ist kleiner als der Minimalwert ({0}).", "0x" + _TextBoxHex.MinValue.ToString("X"));
                return new ValidationResult(false, strMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
