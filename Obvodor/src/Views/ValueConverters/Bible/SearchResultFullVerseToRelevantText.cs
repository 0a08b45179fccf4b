/*
 * Converts a verse into a short excerpt around the first place the search term appears, with the
 * term passed as the converter parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Obvodor.Extensions;

namespace Obvodor.Views.ValueConverters.Bible
{
    public class SearchResultFullVerseToRelevantText : IValueConverter
    {
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            var searchTerm = (string)parameter;
            var verse = (string)value;

            // The search is culture-sensitive and case-sensitive. When the term is absent, the
            // index is -1 and is passed on unchanged.
            var index = verse.IndexOf(searchTerm, StringComparison.CurrentCulture);
                
            return verse.TrimToNearestWordWithinWindow(index, 15);
        }

        public object ConvertBack(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // The binding is one-way only.
            throw new NotSupportedException();
        }
    }
}
