/*
 * Reports whether the bound value is less than the converter parameter after both go through
 * Convert.ToInt32; if either conversion throws, the result is false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    public class IsSmallerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value or parameter converts to 0 instead of throwing, so null is compared
                // as 0.
                return System.Convert.ToInt32(value) < System.Convert.ToInt32(parameter);
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
