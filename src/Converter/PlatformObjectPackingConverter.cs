/*
 * Groups a sequence of PlatformObject items into PlatformObjectPack runs. An item joins the last
 * pack when both are up objects or both are down objects; otherwise it starts a new pack. Only
 * neighbouring items merge, so up, down, up gives three packs. A value that is not an
 * IEnumerable<PlatformObject> gives an empty list, and ConvertBack returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.Utilities;

namespace PelveDor.NextStation.Converter
{
    /// <summary>
    /// ホーム上の駅構内図を同じ種類ごとにまとめます。
    /// </summary>
    public class PlatformObjectPackingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new List<PlatformObjectPack>();
            if(value is IEnumerable<PlatformObject>)
            {
                foreach (var x in value as IEnumerable<PlatformObject>)
                {
                    // Only the most recent pack is checked, which is what makes grouping follow
                    // consecutive runs rather than collecting all items of a kind.
                    var last = result.LastOrDefault();
                    if (last != null)
                    {
                        // An item whose key is neither up nor down fails both checks and always
                        // starts a new pack.
                        if(last.IsUpObject && x.Key.IsUpObject())
                        {
                            last.Objects.Add(x);
                            continue;
                        }
                        if (last.IsDownObject && x.Key.IsDownObject())
                        {
                            last.Objects.Add(x);
                            continue;
                        }
                    }
                    result.Add(new PlatformObjectPack(x));
                }
            }

            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return default(object);
        }
    }
}
