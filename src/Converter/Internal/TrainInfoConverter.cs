/*
 * Builds a sequence for binding in which one fixed MultiLanguageText entry comes first, followed
 * by every item of the bound ObservableCollection. A null value gives null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Converter.Internal
{
    public class TrainInfoConverter : IValueConverter
    {
        /// <summary>
        /// A single static entry, so the same instance heads every sequence this converter returns.
        /// </summary>
        private static ObservableCollection<MultiLanguageText> NoChange 
            = new ObservableCollection<MultiLanguageText>()
            { new MultiLanguageText() { Kanji = "変更しない" } };
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value != null)
            {
                var collection = value as ObservableCollection<MultiLanguageText>;
                // Concat is lazy: the result reads the collection each time it is enumerated
                // rather than copying it.
                return NoChange.Concat(collection);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
