/*
 * Negates a number in both directions, choosing the cast from the binding's target type name
 * rather than from the value. Target types not listed pass the value through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    /// <summary>
    /// 値の符号を反転させます。
    /// </summary>
    public class ReverseSignConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Reverse(value, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Reverse(value, targetType);
        }

        private static object Reverse(object value, Type targetType)
        {
            // The value must already be boxed as exactly the type named by targetType, because
            // unboxing requires that exact type.
            switch (targetType.FullName)
            {
                case "System.SByte":
                    // C# promotes sbyte and short to int before negating, so these two cases
                    // return a boxed int; for example (short)5 gives int -5.
                    return -((sbyte)value);
                case "System.Int16":
                    return -((short)value);
                case "System.Int32":
                    return -((int)value);
                case "System.Int64":
                    return -((long)value);
                case "System.Single":
                    return -((float)value);
                case "System.Double":
                    return -((double)value);
                case "System.Decimal":
                    return -((decimal)value);
                default:
                    return value;
            }
        }
    }
}
