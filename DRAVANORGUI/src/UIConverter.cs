/*
 * WPF binding helpers usable directly from XAML: converters that act as markup extensions, a
 * multi-binding converter that formats numbers and parses them back, and a routed debug command
 * that opens the per-user application folder in Explorer. ConverterBase hands out one shared
 * instance per converter type and throws NotSupportedException for any conversion a subclass does
 * not override.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;
using DRAVANOR;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// T is the concrete converter class itself, so ProvideValue can build it with new T().
    /// </summary>
    public abstract class ConverterBase<T> : MarkupExtension, IValueConverter, IMultiValueConverter 
        where T : class, new()
    {
        /// <summary>
        /// One lazily created instance per converter type, shared by every XAML use of that
        /// converter.
        /// </summary>
        private static T _Converter;

        public override object ProvideValue(IServiceProvider iServiceProvider)
        {
            if (_Converter == null)
                _Converter = new T();
            return _Converter;
        }

        public virtual object Convert(object oValue, Type oTargetType, object oParameter, CultureInfo oCulture)
        {
            throw new NotSupportedException();
        }

        public virtual object ConvertBack(object oValue, Type oTargetType, object oParameter, CultureInfo oCulture)
        {
            throw new NotSupportedException();
        }

        public virtual object Convert(object[] aValues, Type oTargetType, object oParameter, CultureInfo oCulture)
        {
            throw new NotSupportedException();
        }

        public virtual object[] ConvertBack(object oValue, Type[] aTargetTypes, object oParameter, System.Globalization.CultureInfo oCulture)
        {
            throw new NotSupportedException();
        }
    }


    public class IsNotNullToBoolConverter : ConverterBase<IsNotNullToBoolConverter>
    {
        /// <summary>
        /// Any non-null value, including false or an empty string, yields true.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ReSharper disable once NotResolvedInText
            throw new NotSupportedException("Two-way binding not supported by IsNotNullToBoolConverter");
        }
    }

    public class BoolInvertConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object val, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed bool true counts as true; null and non-bool values end up false here.
            bool bVal = val != null && val is bool && (bool)val;
            // Returns true only for an actual bool false; null or a non-bool also give false, so
            // this is not a plain negation of bVal.
            return (val != null && val is bool && !bVal);
        }

        public object ConvertBack(object val, Type targetType, object parameter, CultureInfo culture)
        {
            // The backward mapping is looser: null, a non-bool or false all give true, and only
            // true gives false.
            return (val == null || !(val is bool) || !((bool)val));
        }
    }


    /// <summary>
    /// Binding order is value, optional format string, optional suffix; for example, 3.14159 with
    /// "F2" and " V" under en-US gives "3.14 V".
    /// </summary>
    public class ToStringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length >= 1)
            {
                if (values[0] is IFormattable format)
                {
                    if (values.Length >= 3)
                    {
                        return format.ToString((string)values[1], culture) + (string)values[2];
                    }
                    else if (values.Length >= 2)
                    {
                        return format.ToString((string)values[1], culture);
                    }
                    else if (values.Length == 1)
                    {
                        // With no format string the value is converted to the target type as it
                        // is; a value that is not IFormattable, or an empty array, gives null.
                        return System.Convert.ChangeType(values[0], targetType, culture);
                    }
                }
            }
            return null;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var type = targetTypes[0];

            Type underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
            {
                // A null coming back to a nullable target is passed through as null instead of
                // being parsed.
                if (value == null) return new object[] { null };
                type = underlyingType;
            }

            try
            {
                object result = TryParse(value, type, culture);
                // UnsetValue from TryParse means no Parse overload applied, so the value falls
                // back to Convert.ChangeType; an exception from either path makes the whole result
                // null.
                return result == DependencyProperty.UnsetValue
                        ? new object[] { System.Convert.ChangeType(value, type, culture) }
                        : new object[] { result };
            }
            catch { return null; }
        }

        /// <summary>
        /// Looks up a public static Parse on the target type by reflection, trying the richest
        /// overload first: (string, NumberStyles, IFormatProvider), then (string, IFormatProvider),
        /// then (string). The first two need a non-null culture, and non-string input skips parsing
        /// and returns UnsetValue.
        /// </summary>
        private static object TryParse(object value, Type targetType, CultureInfo culture)
        {
            object result = DependencyProperty.UnsetValue;
            if (value is string s)
            {
                try
                {
                    System.Reflection.MethodInfo parseMethodInfo;
                    if (culture != null && (parseMethodInfo = targetType.GetMethod("Parse",
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
                            null, new[] { typeof(string), typeof(System.Globalization.NumberStyles), typeof(IFormatProvider) },
                            null)) != null)
                    {
                        // NumberStyles.Any accepts signs, thousands separators, currency symbols
                        // and exponents; for example, "1,234.5" parses as 1234.5 under en-US.
                        result = parseMethodInfo.Invoke(null, new object[] { s, System.Globalization.NumberStyles.Any, culture });
                    }
                    else if (culture != null && (parseMethodInfo = targetType.GetMethod("Parse",
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
                        null, new[] { typeof(string), typeof(IFormatProvider) },
                        null)) != null)
                    {
                        result = parseMethodInfo.Invoke(null, new object[] { s, culture });
                    }
                    else if ((parseMethodInfo = targetType.GetMethod("Parse",
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
                        null, new[] { typeof(string) },
                        null)) != null)
                    {
                        result = parseMethodInfo.Invoke(null, new object[] { s });
                    }
                }
                catch (System.Reflection.TargetInvocationException) { }
            }
            // When Parse throws, reflection wraps the exception in TargetInvocationException,
            // which is swallowed, leaving UnsetValue so the caller tries ChangeType.
            return result;
        }
    }


    /// <summary>
    /// Holds the routed command that opens the application's per-user data folder; a window
    /// responds to it only after BindCommandsToWindow adds the binding.
    /// </summary>
    public class DebugCommands
    {
        private static readonly RoutedUICommand _ShowLocalAppData;

        static DebugCommands()
        {
            _ShowLocalAppData = new RoutedUICommand("Show Local App Data", "ShowLocalAppData", typeof(DebugCommands));
        }

        public static RoutedUICommand ShowLocalAppData
        {
            get { return _ShowLocalAppData; }
        }

        public static void ShowLocalAppData_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Process.Start("explorer.exe", UserPathHelpers.AppUserFolder());
        }

        public static void ShowLocalAppData_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static void BindCommandsToWindow(Window window)
        {
            window.CommandBindings.Add(new System.Windows.Input.CommandBinding(ShowLocalAppData, ShowLocalAppData_Executed, ShowLocalAppData_CanExecute));
        }
    }
}
