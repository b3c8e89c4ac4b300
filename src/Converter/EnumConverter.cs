/*
 * Passes an enum value to the binding target unchanged. On the way back, a value defined in the
 * target enum is rebuilt as that enum from its int form, and any other value gives 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    /// <summary>
    /// Enumを判定するコンバーター
    /// </summary>
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Enum) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Enum.IsDefined(targetType, value))
            {
                return Enum.ToObject(targetType, (int) value);
            }
            return 0;
        }
    }
}
