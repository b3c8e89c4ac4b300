/*
 * Maps a Side to one of two fixed labels: Side.Left gives the left label, any other defined Side
 * gives the right one, and an undefined value falls back to the left label. ConvertBack gives
 * Side.Left only for an exact match of the left label and Side.Right for anything else.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    public class SideValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Enum.IsDefined(typeof(Side), value))
            {
                return ((Side)value == Side.Left) ? "左側" : "右側";
            }
            return "左側";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((value as string) == "左側") ? Side.Left : Side.Right;
        }
    }
}
