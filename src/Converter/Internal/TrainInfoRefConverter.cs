/*
 * Shifts a short index up by one into an int and folds every negative value into 0, so -1 becomes
 * 0 and 0 becomes 1; ConvertBack subtracts one, turning 0 back into -1. The shift of one matches
 * the one entry that TrainInfoConverter puts in front.
 */
using System;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter.Internal
{
    public class TrainInfoRefConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i = (short) value;
            
            if (i >= 0)
            {
                i++;
            }
            else
            {
                i = 0;
            }
            return i;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((short)((int)value - 1));
        }
    }
}
