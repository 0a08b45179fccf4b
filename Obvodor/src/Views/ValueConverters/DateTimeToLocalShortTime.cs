/*
 * Converts a bound DateTime to local time, then to a short time string in one direction only.
 * ToShortTimeString uses the current culture rather than the culture argument.
 */
using Obvodor.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
    public class DateTimeToLocalShortTime : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            var input = (DateTime)value;

            // ToLocalTime treats Unspecified kind as UTC and leaves a Local value unchanged.
            input = input.ToLocalTime();

            return input.ToShortTimeString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
