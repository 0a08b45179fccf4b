/*
 * A clickable MassTimes.org attribution bar whose background follows the theme; it is taller on
 * full-bleed screens and tapping it opens the site in the browser.
 */
using System;
using Xamarin.Forms;
using Obvodor.Framework;
using Xamarin.Essentials;

namespace Obvodor.Views.Discover
{
    public class MassTimesAttributionView: ContentView
    {
        public MassTimesAttributionView()
        {
            Label label = new Label{ Text = $"{i18n.PoweredBy} MassTimes.org", FontSize = 15, HeightRequest = 24, Margin = 8, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Start};
            // A dynamic resource, unlike a fixed color, updates if the theme resource changes
            // later.
            SetDynamicResource(BackgroundColorProperty, "PrimaryBackgroundColor");

            Content = label;

            if (App.Instance.IsFullBleedScreen)
            {
                HeightRequest = 50;
            }

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Browser.OpenAsync(new Uri("https://masstimes.org/"));
            GestureRecognizers.Add(tap);
        }
    }
}
