/*
 * Colors a post by its author: when the bound user id equals the signed-in user's Id, the result
 * is a fixed hex color; otherwise it is White.
 */
using System;
using Xamarin.Forms;

namespace Obvodor.Views.ValueConverters.Posts
{
    public class PostBackgroundColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (string)value == App.State.AuthUser.Id ? Xamarin.Forms.Color.FromHex("edf5ff") : Xamarin.Forms.Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
