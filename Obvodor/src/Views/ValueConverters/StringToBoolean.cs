/*
 * Turns a bound string into a visibility-style flag: true only for text containing a
 * non-whitespace character, so null, empty and "  " all give false.
 */
using System;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
    public class StringToBoolean : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
