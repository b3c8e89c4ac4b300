/*
 * Reports whether the bound value is greater than the converter parameter after both go through
 * Convert.ToInt32. Fractions are rounded first, so 2.6 counts as 3, and any conversion that throws
 * gives false.
 */
using System;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    public class IsBiggerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return System.Convert.ToInt32(value) > System.Convert.ToInt32(parameter);
            }
            catch
            {
                // Int32への変換が失敗した場合はfalseを返す
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
