/*
 * Multiplies a byte count of platform units by CarWidth to give a display width. The value must be
 * boxed as exactly a byte: byte 4 with CarWidth 25 gives 100.0, while an int 4 gives 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    public class PlatformWidthConverter : IValueConverter
    {
        /// <summary>
        /// 1駅構内図の幅単位あたりの1列車車両の幅
        /// </summary>
        public double CarWidth { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is byte)
            {
                return System.Convert.ToDouble(value) * CarWidth;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
