/*
 * Builds a drop-cap style display for prayer text: the first character is set in the Title named
 * size and the rest in the Default size.
 */
using System;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
    public class PrayerTextFormattingConverter<InputT, OutputT> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value.ToString();

            // Splits on the first UTF-16 character, e.g. "Our Father" becomes "O" in the large
            // span and "ur Father" in the normal span.
            var capLetter = text[0].ToString();
            var rest = text.Substring(1);
            var fs = new FormattedString();
            var sp1 = new Span { Text = capLetter, FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)) };
            var sp2 = new Span { Text = rest, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
            fs.Spans.Add(sp1);
            fs.Spans.Add(sp2);

            // The bound value is returned as formatted text.
            return fs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
