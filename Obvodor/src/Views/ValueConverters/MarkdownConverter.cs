/*
 * Strips Markdown from the bound value's text for display, in one direction only. A null value
 * passes null to StripMarkdown.
 */
using Obvodor.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters
{
    public class MarkdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TagIndex.StripMarkdown(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
