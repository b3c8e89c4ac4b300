/*
 * Picks from a sequence of TransferDisplayRoot the first entry whose TargetMode equals the
 * converter's TargetMode and whose TargetLanguage flags include the converter's TargetLanguage. No
 * match, or a value that is not such a sequence, gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Converter
{
    /// <summary>
    /// ルートに定義されたInfosから表示すべき1つの情報を取得します
    /// </summary>
    public class TransferDisplaySelector : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //値がInfo配列
            if (value is IEnumerable<TransferDisplayRoot>)
            {
                var infos = value as IEnumerable<TransferDisplayRoot>;
                if (infos != null)
                {
                    //目的の条件を満たす情報を検索
                    return infos.FirstOrDefault(td => td.TargetMode == this.TargetMode && td.TargetLanguage.HasFlag(this.TargetLanguage));
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public OptionalAreaMode TargetMode { get; set; }

        public TransferDisplayTargetLanguage TargetLanguage { get; set; }
    }
}
