/*
 * Multiplies an sbyte train offset by CarWidth to give a display width, keeping its sign: -2 with
 * CarWidth 30 gives -60.0. A value not boxed as sbyte gives 0, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    /// <summary>
    /// 編成オフセットを幅(見た目)に変換します。
    /// </summary>
    public class TrainOffsetConverter : IValueConverter
    {
        /// <summary>
        /// 1駅構内図の幅単位あたりの1列車車両の幅
        /// </summary>
        public double CarWidth { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is sbyte)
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
