/*
 * Turns a pair of ExitEndPos values into a horizontal Thickness for placing an exit, using the
 * CarWidth and PlatformObjectWidth set on the converter instance. The front value sets the left
 * margin and the back value the right margin. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PelveDor.NextStation.Converter
{
    /// <summary>
    /// 自由通路の実際の幅に変換します。
    /// </summary>
    public class ExitPositionConverter : IMultiValueConverter
    {
        /// <summary>
        /// 表示列車の車両幅。
        /// </summary>
        public double CarWidth { get; set; }

        /// <summary>
        /// 駅構内図の幅単位。
        /// </summary>
        public double PlatformObjectWidth { get; set; }

        /// <summary>
        /// Expects exactly two ExitEndPos values, front then back, and returns a Thickness with
        /// left = frontOffset and right = backOffset. Wrong count or type gives a zero Thickness.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length == 2)
            {
                if ((!(values[0] is ExitEndPos)) || (!(values[1] is ExitEndPos))) return default(Thickness);

                var front = (ExitEndPos)values[0];
                var back = (ExitEndPos)values[1];

                // An ExitEndPos value that neither switch below handles leaves its offset at 0.
                double backOffset = 0, frontOffset = 0;
                switch (back)
                {
                    case ExitEndPos.Center:
                        // Example: CarWidth 40 and PlatformObjectWidth 10 give 20 - 5 = 15.
                        backOffset = (CarWidth / 2) - (this.PlatformObjectWidth / 2);
                        break;

                    case ExitEndPos.Back:
                        // With the same numbers this gives 40 - 10 = 30.
                        backOffset = CarWidth - PlatformObjectWidth;
                        break;

                    case ExitEndPos.Border:
                        // Subtracts from the starting 0, so with PlatformObjectWidth 10 the right
                        // margin becomes -5.
                        backOffset -= PlatformObjectWidth / 2;
                        break;
                }

                switch (front)
                {
                    case ExitEndPos.Center:
                        frontOffset = (CarWidth / 2) - (this.PlatformObjectWidth / 2);
                        break;

                    case ExitEndPos.Front:
                        frontOffset = CarWidth - PlatformObjectWidth;
                        break;

                    case ExitEndPos.Border:
                        // Division binds before subtraction, so only PlatformObjectWidth is
                        // halved: 40 - 10 / 2 = 35.
                        frontOffset = CarWidth - PlatformObjectWidth / 2;
                        break;
                }

                return new Thickness(frontOffset, 0, backOffset, 0);
            }

            return default(Thickness);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
