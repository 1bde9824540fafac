/*
 * A hexadecimal text box whose Text is bound to its own ulong Value. A converter formats the
 * number as uppercase hex without a prefix and parses it back. HexEditValidation checks each edit
 * and rejects text that is not hex, does not fit in BitCount bits, exceeds MaxValue or is below
 * MinValue. Rejected text stays in the box, and Value keeps its last valid number.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// Text box for a hexadecimal number: the text is bound to <see cref="Value"/> and
    /// checked by <see cref="HexEditValidation"/> against BitCount, MinValue and MaxValue.
    /// </summary>
    public partial class TextBoxHex : TextBox
    {
        public static readonly DependencyProperty BitCountProperty =
            DependencyProperty.Register(nameof(BitCount), typeof(int), typeof(TextBoxHex), new PropertyMetadata(32));
        public int BitCount
        {
            get => (int)GetValue(BitCountProperty);
            set => SetValue(BitCountProperty, value);
        }

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(ulong), typeof(TextBoxHex), new PropertyMetadata(0UL));
        public ulong MinValue
        {
            get => (ulong)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(ulong), typeof(TextBoxHex), new PropertyMetadata(ulong.MaxValue));
        public ulong MaxValue
        {
            get => (ulong)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// The entered number; only text that passes the validation is written back.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(ulong), typeof(TextBoxHex),
                new FrameworkPropertyMetadata(0UL, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public ulong Value
        {
            get => (ulong)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public TextBoxHex()
        {
            InitializeComponent();
            // The rule needs this control, so the binding is built here rather than in XAML.
            Binding binding = new(nameof(Value))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new HexConverter(),
            };
            // The rule holds this control and reads BitCount, MinValue and MaxValue on every
            // check, so changes to them apply from the next edit.
            binding.ValidationRules.Add(new HexEditValidation(this));
            // With UpdateSourceTrigger set to PropertyChanged, each keystroke is validated and, if
            // valid, written to Value.
            SetBinding(TextProperty, binding);
        }

        private sealed class HexConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
                => ((ulong)value).ToString("X");

            /// <summary>
            /// Only reached for text that passed the rule, which checks the raw text before
            /// conversion. HexNumber allows surrounding whitespace around the digits.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
                => ulong.Parse((string)value, NumberStyles.HexNumber, culture);
        }
    }

    public class HexEditValidation : ValidationRule
    {
        private readonly TextBoxHex _TextBoxHex;

        public HexEditValidation(TextBoxHex oTextBoxHex) => _TextBoxHex = oTextBoxHex;

        public override ValidationResult Validate(object oValue, CultureInfo oCultureInfo)
        {
            ulong result;
            // Empty text or a number too large for 64 bits fails here.
            if (!ulong.TryParse((string)oValue,
                                NumberStyles.HexNumber,
                                oCultureInfo,
                                out result))
            {
                return new ValidationResult(false, "Die Eingabe ist keine gültige Hexadezimalzahl.");
            }

            // All ones in the lowest BitCount bits: BitCount 8 gives 0xFF, and 12 gives 0xFFF. The
            // 64 case is handled separately because C# masks a 64-bit shift count to its low six
            // bits, so 1UL << 64 would be 1 and the mask would become 0.
            ulong dMaxValue = _TextBoxHex.BitCount >= 64 ? ulong.MaxValue : (1UL << _TextBoxHex.BitCount) - 1;
            // Any bit above the mask means the number needs more than BitCount bits. With BitCount
            // 8, 0x1FF leaves 0x100 and is rejected.
            if ((result & ~dMaxValue) != 0)
            {
                string strMessage = string.Format("Der angegebene Wert passt nicht in den zur Verfügung stehende Speicherbereich ({0}).", "0x" + dMaxValue.ToString("X"));
                return new ValidationResult(false, strMessage);
            }
            else if (dMaxValue > _TextBoxHex.MaxValue)
                dMaxValue = _TextBoxHex.MaxValue;
            // dMaxValue is now the smaller of the bit mask and MaxValue. Example: BitCount 8 and
            // MaxValue 0x7F reject 0x80 and show the maximum as 0x7F.
            if (result > dMaxValue)
            {
                string strMessage = string.Format("Der angegebene Wert ist größer als der Maximalwert ({0}).", "0x" + dMaxValue.ToString("X"));
                return new ValidationResult(false, strMessage);
            }
            else if (result < _TextBoxHex.MinValue)
            {
                // MinValue is checked last, so a value that fails the width or maximum check
                // reports that failure instead.
                string strMessage = string.Format("Der angegebene Wert ist kleiner als der Minimalwert ({0}).", "0x" + _TextBoxHex.MinValue.ToString("X"));
                return new ValidationResult(false, strMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
