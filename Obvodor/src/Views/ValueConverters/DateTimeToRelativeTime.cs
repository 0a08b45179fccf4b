/*
 * Converts a bound DateTime into a relative date text through the RelativeDate extension, in one
 * direction only. The cast makes any value that is not a DateTime throw.
 */
using Obvodor.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
    public class DateTimeToRelativeTime : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).RelativeDate();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
