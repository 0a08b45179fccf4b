/*
 * Shortens post content for previews: text under 75 characters is returned unchanged, while longer
 * text is cut near a word boundary.
 */
using Obvodor.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters.Posts
{
    public class ContentToTrimmedContent : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var charLimit = 75;
            var input = (string)value;

            if (input.Length < charLimit) { return input; }

            // Text of exactly 75 characters or more is trimmed near the limit, e.g. a
            // 100-character post, and then "..." is appended.
            return $"{input.TrimToNearestWordFromCharLimit(charLimit)}...";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
